// Stand-in for NGUI's widgets and panels: UILabel, UI2DSprite, UIInput hold their values; UIGrid lays
// its children out in cells; UIScrollView and SpringPanel move the panel object.
using System;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UI2DSprite : MonoBehaviour
{
    public Sprite sprite2D;
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200, cellHeight = 200;
    public int maxPerLine;

    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
            child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, child.localPosition.z);
            i++;
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public void Scroll(float delta)
    {
        var p = transform.localPosition;
        p.y += delta;
        transform.localPosition = p;
    }
}

public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        var sp = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    /// <summary>
    /// Only the transform moves here; NGUI's SpringPanel also shifts its panel's clipping offset to
    /// match and can run a finished callback.
    /// </summary>
    void Update()
    {
        var p = transform.localPosition;
        p = p + (target - p) * (1f - MathF.Exp(-strength * Time.unscaledDeltaTime));
        if (Vector3.Distance(p, target) < 0.01f) { p = target; enabled = false; }
        transform.localPosition = p;
    }
}
