/*
 * Creates a blank ARGB32 texture of width by height pixels, without mipmaps, when the component
 * starts.
 */
using UnityEngine;

public class WWWScreen : MonoBehaviour
{
    public int width = 512;
    public int height = 512;
    private Texture2D m_Texture;

    void Start()
    {
        m_Texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
        m_Texture.Apply();
    }

    void Update()
    {
    }

    void OnApplicationQuit()
    {
    }
}
