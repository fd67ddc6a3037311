/*
 * Cross-fades the active skybox material between day and night by driving its "_Blend" float, with
 * 0 for day and 1 for night, in a coroutine on the singleton. StartBlend caches
 * RenderSettings.skybox on first use, settles any fade already running and starts Blend. Blend
 * steps the value by BlendSpeed per second until it reaches the limit, then records the new state
 * and clears m_Blending. GetSkyType reports the target while a fade runs.
 */
using UnityEngine;
using System.Collections;

public class SkyBoxBlend : Singleton<SkyBoxBlend>
{
    public enum E_SKY
    {
        E_DAY = 0,
        E_NIGHT
    };

    public float MAX_BLEND_TIME = 2.0f;

    /// <summary>
    /// The skybox material needs a float of this name; Blend reads and writes it each frame.
    /// </summary>
    string BLEND_STRING = "_Blend";
    bool m_Blending;
    public static bool Blending { get { return Instance.m_Blending; } }

    Material SkyBoxMat;

    E_SKY m_eSkyType;
    E_SKY m_eTargetSkyType;

    private IEnumerator Blend(E_SKY eTargetSkyType, float BlendSpeed)
    {
        m_eTargetSkyType = eTargetSkyType;

        while (true)
        {
            if (m_eTargetSkyType != m_eSkyType)
            {
                // The value is read back each frame, so the fade continues from the material's
                // current value. With BlendSpeed 0.5, a full fade from 0 to 1 takes about two
                // seconds at any frame rate.
                blend = SkyBoxMat.GetFloat(BLEND_STRING);

                if (m_eTargetSkyType == E_SKY.E_NIGHT) // sunset
                {
                    blend += Time.deltaTime * BlendSpeed;
                    if (blend > 1.0f)
                    {
                        blend = 1.0f;
                        SkyBoxMat.SetFloat(BLEND_STRING, blend);
                        m_eSkyType = E_SKY.E_NIGHT;
                        m_Blending = false;
                        yield break;
                    }
                    SkyBoxMat.SetFloat(BLEND_STRING, blend);
                    yield return null;
                }
                else if (m_eTargetSkyType == E_SKY.E_DAY) //sunrise
                {
                    blend -= Time.deltaTime * BlendSpeed;
                    if (blend < 0.0f)
                    {
                        blend = 0.0f;
                        SkyBoxMat.SetFloat(BLEND_STRING, blend);
                        m_eSkyType = E_SKY.E_DAY;
                        m_Blending = false;
                        yield break;
                    }
                    SkyBoxMat.SetFloat(BLEND_STRING, blend);
                    yield return null;
                }
                else
                {
                    yield return null;
                }
            }
            else
            {
                // Already in the target state, so the value is forced to that state's end and the
                // coroutine finishes without waiting a frame.
                if (m_eTargetSkyType == E_SKY.E_NIGHT)
                {
                    blend = SkyBoxMat.GetFloat(BLEND_STRING);
                    if (blend != 1.0f)
                    {
                        blend = 1.0f;
                        SkyBoxMat.SetFloat(BLEND_STRING, blend);
                    }
                }
                else if (m_eTargetSkyType == E_SKY.E_DAY)
                {
                    blend = SkyBoxMat.GetFloat(BLEND_STRING);
                    if (blend != 0.0f)
                    {
                        blend = 0.0f;
                        SkyBoxMat.SetFloat(BLEND_STRING, blend);
                    }
                }
                m_Blending = false;
                yield break;
            }
        }
    }

    float blend;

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
        // The material is cached after the first call, so a skybox assigned to RenderSettings
        // later is not picked up.
        if (Instance.SkyBoxMat == null)
            Instance.SkyBoxMat = RenderSettings.skybox;

        // A running blend is stopped; one turned back midway fades on from where it is.
        if (Instance.m_Blending)
        {
            Instance.StopAllCoroutines();
            if (Instance.m_eTargetSkyType != eTargetSkyType)
                Instance.m_eSkyType = Instance.m_eTargetSkyType;
        }

        // With no skybox material there is nothing to fade, so no coroutine is started.
        if (Instance.SkyBoxMat != null)
            Instance.m_Blending = true;
        else
            return;

        Instance.StartCoroutine(Instance.Blend(eTargetSkyType, BlendSpeed));
    }
}
