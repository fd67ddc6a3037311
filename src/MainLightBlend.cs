/*
 * Fades the scene's directional light between a day intensity of 1.0 and a night intensity of 0.5,
 * one frame at a time, in a coroutine on the singleton. StartBlend finds the light and settles any
 * blend already running. It sets the target color at once and then starts Blend, which moves the
 * intensity at BlendSpeed per second until it reaches the limit. m_eSkyType holds the last state
 * fully reached and m_eTargetSkyType the state being faded to. m_Blending stays true from
 * StartBlend until Blend finishes.
 */
using UnityEngine;
using System.Collections;
using System;

public class MainLightBlend : Singleton<MainLightBlend>
{
    public enum E_SKY
    {
        E_DAY = 0,
        E_NIGHT
    };

    public float MAX_BLEND_TIME = 2.0f;

    public GameObject DirectionalLight;
    bool m_Blending;
    Light LightObj;
    /// <summary>
    /// True while a fade is in progress; Blend clears it on each of its exit paths.
    /// </summary>
    public static bool Blending { get { return Instance.m_Blending; } }

    /// <summary>
    /// Last state fully reached; it changes only when Blend hits a limit, or when StartBlend turns
    /// a running fade back.
    /// </summary>
    E_SKY m_eSkyType;
    E_SKY m_eTargetSkyType;

    /// <summary>
    /// Intensity is read back from the light each frame, so each step is added to whatever value
    /// the light holds now. For example, BlendSpeed 0.25 at 50 frames per second lowers it by 0.005
    /// per frame, so going from 1.0 to 0.5 takes 100 frames, about two seconds.
    /// </summary>
    private IEnumerator Blend(E_SKY eTargetSkyType, float BlendSpeed)
    {
        m_eTargetSkyType = eTargetSkyType;

        while (true)
        {
            if (m_eTargetSkyType != m_eSkyType)
            {
                intensity = LightObj.intensity;

                if (m_eTargetSkyType == E_SKY.E_NIGHT) // sunset
                {
                    intensity -= Time.deltaTime * BlendSpeed;
                    // An overshoot is clamped to the night limit before the new state is recorded.
                    if (intensity < 0.5f)
                    {
                        intensity = 0.5f;
                        LightObj.intensity = intensity;

                        m_eSkyType = E_SKY.E_NIGHT;
                        m_Blending = false;
                        yield break;
                    }
                    LightObj.intensity = intensity;
                }
                else if (m_eTargetSkyType == E_SKY.E_DAY) //sunrise
                {
                    intensity += Time.deltaTime * BlendSpeed;
                    if (intensity > 1.0f)
                    {
                        intensity = 1.0f;
                        LightObj.intensity = intensity;

                        m_eSkyType = E_SKY.E_DAY;
                        m_Blending = false;
                        yield break;
                    }
                    LightObj.intensity = intensity;
                }
                yield return null;
            }
            else
            {
                // The target already equals the current state, so the intensity snaps to that
                // state's limit and the coroutine finishes in the same frame.
                if (m_eTargetSkyType == E_SKY.E_NIGHT)
                {
                    intensity = LightObj.intensity;
                    if (intensity != 0.5f)
                    {
                        intensity = 0.5f;
                        LightObj.intensity = intensity;
                    }
                }
                else if (m_eTargetSkyType == E_SKY.E_DAY)
                {
                    intensity = LightObj.intensity;
                    if (intensity != 1.0f)
                    {
                        intensity = 1.0f;
                        LightObj.intensity = intensity;
                    }
                }
                m_Blending = false;
                yield break;
            }
        }
    }

    float intensity;

    /// <summary>
    /// While a fade runs, the target is reported, so callers see the state the scene is heading to.
    /// </summary>
    public static E_SKY GetSkyType()
    {
        if (true == Instance.m_Blending)
        {
            return Instance.m_eTargetSkyType;
        }
        return Instance.m_eSkyType;
    }

    public static void StartBlend(E_SKY eTargetSkyType, float BlendSpeed)
    {
        try
        {
            // If the lookup fails, the error is logged below and DirectionalLight keeps its
            // previous value.
            Instance.DirectionalLight = GameObject.Find("Update/Light/Directional Light").gameObject;
            if (null == Instance.DirectionalLight)
            {
                throw (new System.Exception());
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Exception: " + e.ToString());
        }

        if (Instance.DirectionalLight)
            Instance.LightObj = Instance.DirectionalLight.GetComponent<Light>();

        // A running blend is stopped; one turned back midway fades on from where it is.
        if (Instance.m_Blending)
        {
            Instance.StopAllCoroutines();
            if (Instance.m_eTargetSkyType != eTargetSkyType)
                Instance.m_eSkyType = Instance.m_eTargetSkyType;
        }

        // Without a Light component there is nothing to fade, so no coroutine is started.
        if (Instance.LightObj != null)
            Instance.m_Blending = true;
        else
            return;


        // The color changes at once for the new state; only the intensity is faded.
        if (eTargetSkyType == E_SKY.E_DAY)
        {
            Instance.LightObj.color = new Color(1.0f, 0.9764706f, 0.88235295f, 1.0f);
        }
        else if (eTargetSkyType == E_SKY.E_NIGHT)
        {
            Instance.LightObj.color = new Color(0.38431373f, 0.32941177f, 0.1254902f, 1.0f);
        }

        Instance.StartCoroutine(Instance.Blend(eTargetSkyType, BlendSpeed));
    }
}
