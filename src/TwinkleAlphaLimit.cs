/*
 * Makes an Image pulse between a minimum and a maximum alpha. Each frame a ping-pong time is eased
 * with SmoothStep, scaled, clamped into that range and written to the panel's color.
 */
using UnityEngine;
using UnityEngine.UI;

// 최소, 최대 알파 사이에서 반짝이기
public class TwinkleAlphaLimit : MonoBehaviour 
{
	/// <summary>
	/// The fade panel.
	/// </summary>
	public Image m_FadePanel;

	/// <summary>
	/// The lowest alpha.
	/// </summary>
	public float m_MinAlpha;

	/// <summary>
	/// The opacity.
	/// </summary>
	private float m_Alpha;

	private Color m_Color;

	private float CurTime;

	public float m_Duration = 1.0f;

	public float m_AlphaSpeed = 1.0f;

	public float m_MaxAlpha = 1.0f;

	/// <summary>
	/// When an Image is found, Start replaces m_MaxAlpha with the panel's own alpha, overwriting
	/// the inspector value.
	/// </summary>
	private void Start()
	{
		m_Alpha = 0.0f;
		// Starting CurTime at m_Duration puts the first frame at the peak of the ping-pong.
		CurTime = m_Duration;

		if(m_FadePanel == null)
			m_FadePanel = this.gameObject.GetComponent<Image>();

		if(m_FadePanel)
		{
			m_Color = m_FadePanel.color;
			m_MaxAlpha = m_Color.a;
		}

		Debug.Log("TwinkleAlpha color " + m_Color.r +  m_Color.g + m_Color.b + m_Color.a);
	}

	private void Setup(Image panel, float duration, float alphaspeed, float maxalpha)
	{
		m_FadePanel = panel;
		m_Duration = duration;
		m_AlphaSpeed = alphaspeed;
		m_MaxAlpha = maxalpha;
	} // Setup()

	private void Update()
	{
		CurTime += Time.deltaTime * m_AlphaSpeed;
		float pingPong = Mathf.PingPong(CurTime, m_Duration);
		m_Alpha = SmoothStep(m_MinAlpha, m_MaxAlpha, pingPong);

		// With m_Duration at 1 this leaves m_Alpha unchanged: m_MinAlpha 0.2, m_MaxAlpha 1 and a
		// ping-pong of 0.5 give a smooth step of 0.5 and an alpha of 0.6.
		m_Color.a = m_Alpha - (m_Duration - 1.0f) / 2.0f;
		m_Color.a *= m_Duration;

		if (m_Color.a > m_MaxAlpha)
			m_Color.a = m_MaxAlpha;
		if (m_Color.a < m_MinAlpha)
			m_Color.a = m_MinAlpha;

		if(m_FadePanel)
			m_FadePanel.color = m_Color;
	} // Update()

	public float SmoothStep(float from, float to, float t)
	{
		t = Mathf.Clamp01(t);
		t = -2.0F * t * t * t + 3.0F * t * t;
		return to * t + from * (1.0f - t);
	}

} // class TwinkleAlphaLimit
