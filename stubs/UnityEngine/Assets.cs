// Stand-in for Unity's asset types: textures, sprites, materials and audio clips are plain holders;
// nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public void Apply() { }
        /// <summary>
        /// Copies nothing here, unlike Unity, which reads screen pixels into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Both encoders give an empty array here, unlike Unity, which returns encoded image bytes.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
        public byte[] EncodeToJPG() { return new byte[0]; }

        // Takes the size from a PNG header; other data gives Unity's 8x8 error texture.
        internal void Load(byte[] data)
        {
            bool png = data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            width = png ? (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19] : 8;
            height = png ? (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23] : 8;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is ignored here; Unity keeps it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        public Color color = Color.white;
        public Texture mainTexture;

        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out var v) ? v : 0f; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public bool SetPass(int pass) { return true; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        // A silent clip of lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }
}
