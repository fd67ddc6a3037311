using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// 잠깐 반짝서 서서히
public class TwinkleAlpha : MonoBehaviour 
{
	/// <summary>
	/// The window duration.
	/// </summary>
	public float m_Duration = 1.0f;
	
	/// <summary>
	/// The fade panel.
	/// </summary>
	public Image m_FadePanel;

    /// <summary>
    /// The alpha speed.
    /// </summary>
    public float m_AlphaSpeed = 1.0f;

	
	/// <summary>
	/// The opacity.
	/// </summary>
	private float m_Alpha = 0.0f;
	
	/// <summary>
	/// The m_Color.
	/// </summary>
	private Color m_Color;

	private float CurTime;

    public float m_MaxAlpha = 1.0f;

	/// <summary>
	/// CurTime starts at m_Duration, so PingPong begins at its peak and falls first.
	/// </summary>
	private void Start()
	{
		m_Alpha = 0.0f;
		CurTime = m_Duration;
			
		if(m_FadePanel == null)
			m_FadePanel = this.gameObject.GetComponent<Image>();

		if(m_FadePanel)
		{
			m_Color = m_FadePanel.color;
            // The Image's own starting alpha becomes the cap and overrides the inspector value.
            m_MaxAlpha = m_Color.a;
		}

		Debug.Log("TwinkleAlpha color " + m_Color.r +  m_Color.g + m_Color.b + m_Color.a);
	}


	/// <summary>
	/// Setup the specified panel, duration, speed and maximum alpha.
	/// </summary>
	/// <param name="panel">Panel.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="alphaspeed">Speed.</param>
	/// <param name="maxalpha">Maximum alpha.</param>
	private void Setup(Image panel, float duration, float alphaspeed, float maxalpha)
    {
		m_FadePanel = panel;
		m_Duration = duration;
		m_AlphaSpeed = alphaspeed;
        m_MaxAlpha = maxalpha;
    } // Setup()

	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// m_AlphaSpeed scales time, so one full blink lasts 2 * m_Duration / m_AlphaSpeed seconds.
		CurTime += Time.deltaTime * m_AlphaSpeed;
		m_Alpha = Mathf.PingPong(CurTime, m_Duration);
		
		// Stretches the ramp around its middle. With m_Duration 1 the value is unchanged. With 2,
		// PingPong 0..2 becomes -1..3, and clamping to 0..max makes the ends hold flat.
		m_Color.a = m_Alpha - (m_Duration - 1.0f) / 2.0f;
		m_Color.a *= m_Duration; 

	    if (m_Color.a > m_MaxAlpha)
		    m_Color.a = m_MaxAlpha;
		if (m_Color.a < 0.0f)
			m_Color.a = 0.0f;
		
		if(m_FadePanel)
			m_FadePanel.color = m_Color;
	} // Update()

	/// <summary>
	/// Cubic ease 3t² - 2t³ with t clamped to 0..1, so t = 0.5 gives the midpoint.
	/// </summary>
	public float SmoothStep(float from, float to, float t)
	{
		t = Mathf.Clamp01(t);
		t = -2.0F * t * t * t + 3.0F * t * t;
		return to * t + from * (1.0f - t);
	}
	
	
} // class TwinkleAlpha
