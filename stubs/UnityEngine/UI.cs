// Stand-in for Unity's UI (UnityEngine.UI Graphic, Image, Text; UnityEngine.Canvas;
// UnityEngine.EventSystems.UIBehaviour). Nothing is drawn; CrossFadeColor fades `color` over time.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [System.NonSerialized] Color m_From, m_To;
        [System.NonSerialized] float m_Elapsed, m_Duration = -1f;
        [System.NonSerialized] bool m_Unscaled, m_UseAlpha;

        public Color color { get; set; } = Color.white;

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            m_From = color; m_To = targetColor; m_Elapsed = 0f; m_Duration = duration;
            m_Unscaled = ignoreTimeScale; m_UseAlpha = useAlpha;
            // An inactive graphic cannot run the fade, so it takes the target at once, as in Unity.
            if (duration <= 0f || !isActiveAndEnabled) Fade(1f);
        }

        void Fade(float t)
        {
            var c = Color.Lerp(m_From, m_To, t);
            if (!m_UseAlpha) c.a = color.a;
            color = c;
            if (t >= 1f) m_Duration = -1f;
        }

        void Update()
        {
            if (m_Duration < 0f) return;
            m_Elapsed += m_Unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            Fade(m_Elapsed / m_Duration);
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        public void SetNativeSize()
        {
            if (sprite != null && transform is RectTransform rt) rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}
