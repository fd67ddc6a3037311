/*
 * Fades UI graphics out, loads a scene and fades another set of graphics in, by cross-fading every
 * Graphic under a named object. LoadLevel records a scene name or index, sets the fading flag and
 * starts Fade; a call made while fading is ignored. StartFadeIn runs only the fade-in half, with
 * no load. ScreenFadeControl separately draws a full-screen quad in its material's color.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class PanelAutoFade: Singleton<PanelAutoFade>
{
    int                 m_LevelIndex;
    /// <summary>
    /// The color stays white and only its alpha switches between 0 and 1, so the fades change
    /// transparency only.
    /// </summary>
    Color               colorToFadeTo = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    string              m_LevelName = string.Empty;
    bool                m_Fading = false;

    public static bool Fading
    {
        get { return Instance.m_Fading; }
    }

    public static bool IsFading()
    {
        return Instance.m_Fading == true;
    }

    // 화면을 POUT 하기
    IEnumerator Fade(float aFadeOutTime, float aFadeInTime, string FadeOutObjectName, string FadeInObjectName)
    {
        colorToFadeTo.a = 0.0f;

        // A null or empty name skips the fade-out, but the wait and the load still happen.
        if(FadeOutObjectName != null && FadeOutObjectName != string.Empty)
        {
            Component[] comps = GameObject.Find(FadeOutObjectName).GetComponentsInChildren(typeof(Component));

            foreach (Component c in comps)
            {
                if (c is Graphic)
                {
                    (c as Graphic).CrossFadeColor(colorToFadeTo, aFadeOutTime, true, true);
                    Debug.Log("PanelAutoFade fade out " + colorToFadeTo);
                }
            }
        }

        // Waits out the fade-out time, so the load starts once the graphics are transparent.
        yield return new WaitForSeconds(aFadeOutTime);
        
        // An empty name means the index overload was used, because that overload clears the name.
        if(m_LevelName != string.Empty)
            Application.LoadLevelAsync(m_LevelName);
        else
            Application.LoadLevelAsync(m_LevelIndex);

        yield return new WaitForSeconds(0.1f);

        // Snaps the fade-in graphics to transparent at once, so the following cross-fade rises
        // from zero.
        BlackClear(FadeInObjectName);

        colorToFadeTo.a = 1.0f;
        if(FadeInObjectName != null && FadeInObjectName != string.Empty)
        {
            Component[] comps = GameObject.Find(FadeInObjectName).GetComponentsInChildren(typeof(Component));

            foreach (Component c in comps)
            {
                if (c is Graphic)
                {
                    (c as Graphic).CrossFadeColor(colorToFadeTo, aFadeInTime, true, true);
                    Debug.Log("PanelAutoFade fade in " + colorToFadeTo);
                }
            }
        }

        // The flag clears as soon as the fade-in starts, so a new LoadLevel can begin while the
        // fade-in is still animating.
        m_Fading = false;
    }

    void StartFade(float aFadeOutTime, float aFadeInTime, string FadeOutObjectName, string FadeInObjectName)
    {
        m_Fading = true;
        StartCoroutine(Fade(aFadeOutTime, aFadeInTime, FadeOutObjectName, FadeInObjectName));
    }

    public static void LoadLevel(string aLevelName, float aFadeOutTime, float aFadeInTime, string FadeOutObjectName, string FadeInObjectName)
    {
        if (Fading == true) return;

        Instance.m_LevelName = aLevelName;
        Instance.StartFade(aFadeOutTime, aFadeInTime, FadeOutObjectName, FadeInObjectName);
    }

    public static void LoadLevel(int aLevelIndex, float aFadeOutTime, float aFadeInTime, string FadeOutObjectName, string FadeInObjectName)
    {
        if (Fading == true) return;

        Instance.m_LevelName = string.Empty;
        Instance.m_LevelIndex = aLevelIndex;
        Instance.StartFade(aFadeOutTime, aFadeInTime, FadeOutObjectName, FadeInObjectName);
    }

    // 클리어 하기 
    public static void BlackClear(string strObjectName)
    {
        if (strObjectName == null ||strObjectName == string.Empty) return;

        // Transparent white applied with zero duration makes every Graphic under the object
        // invisible immediately; a null or empty name does nothing.
        Color clearColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        // Process   Set Black To Clear To FadeOut

        Component[] comps = GameObject.Find(strObjectName).GetComponentsInChildren(typeof(Component));

        foreach (Component c in comps)
        {
            if (c is Graphic)
            {
                (c as Graphic).CrossFadeColor(clearColor, 0.0f, false, true);
                Debug.Log("PanelAutoFade BLACK");
            }
        }
    }

    // 화면을 PIN 하기
    IEnumerator FadeIn(float aFadeInTime, string FadeInObjectName)
    {
        // Waits 0.1 s first, the same pause that Fade makes after loading.
        yield return new WaitForSeconds(0.1f);

        BlackClear(FadeInObjectName);

        colorToFadeTo.a = 1.0f;

        if (FadeInObjectName != null && FadeInObjectName != string.Empty)
        {
            Component[] comps = GameObject.Find(FadeInObjectName).GetComponentsInChildren(typeof(Component));

            foreach (Component c in comps)
            {
                if (c is Graphic)
                {
                    (c as Graphic).CrossFadeColor(colorToFadeTo, aFadeInTime, true, true);
                    Debug.Log("PanelAutoFade fade in " + colorToFadeTo);
                }
            }
        }

        m_Fading = false;
    }

    /// <summary>
    /// Sets the fading flag itself, so LoadLevel calls are refused until this fade-in starts.
    /// </summary>
    public static void StartFadeIn(float aFadeInTime, string FadeInObjectName)
    {
        Instance.m_Fading = true;
        Instance.StartCoroutine(Instance.FadeIn(aFadeInTime, FadeInObjectName));
    }

}

public class ScreenFadeControl : MonoBehaviour
{
    public Material fadeMaterial;

    /// <summary>
    /// Draws a quad over the whole view in the material's color: LoadOrtho maps the screen to 0..1,
    /// and PushMatrix with PopMatrix restores the previous matrices.
    /// </summary>
    void OnCustomPostRender()
   {
   	
   	// SetPass comes before GL.Begin so that the quad is drawn with this material's first pass.
   	fadeMaterial.SetPass(0);
   	
   	GL.PushMatrix();
   	GL.LoadOrtho();
   	GL.Color(fadeMaterial.color);   	
   	
   	GL.Begin(GL.QUADS);
    GL.Vertex3(0,0,-12);
    GL.Vertex3(0,1f,-12);
    GL.Vertex3(1f,1f,-12);
    GL.Vertex3(1f,0,-12);
    GL.End();
    
   	GL.PopMatrix();  
   } 
}
