using UnityEngine;

/// <summary>
/// The hint shown at the start of a run until the player first moves. GameManager calls startPlay
/// or reversePlay every frame, so both return early once there is nothing left to do.
/// </summary>
public class TutorialController : MonoBehaviour {

	protected const string PLAYING = "Playing";

	//How long the hint takes to fade in or out, in seconds
	public float m_fade_time = 0.3f;

	private SpriteRenderer[] m_renderers;
	private Color[] m_colours;
	private Animator m_animator;
	private float m_alpha = 0;
	private bool m_shown = false;

	void Awake () {
		m_renderers = GetComponentsInChildren<SpriteRenderer> ();
		m_colours = new Color[m_renderers.Length];
		for (int i = 0; i < m_renderers.Length; ++i) {
			m_colours [i] = m_renderers [i].color;
		}
		m_animator = GetComponent<Animator> ();
		setShown (false);
		applyAlpha ();
	}

	/// <summary>
	/// Shows the hint, fades it in and plays its animation.
	/// </summary>
	public void startPlay () {
		if (!m_shown) {
			setShown (true);
		}
		if (m_alpha < 1) {
			m_alpha = fadeStep (1);
			applyAlpha ();
		}
	}

	/// <summary>
	/// Fades the hint out and hides it once it is gone.
	/// </summary>
	public void reversePlay () {
		if (!m_shown) {
			return;
		}
		m_alpha = fadeStep (0);
		applyAlpha ();
		if (m_alpha <= 0) {
			setShown (false);
		}
	}

	private float fadeStep (float target) {
		if (m_fade_time <= 0) {
			return target;
		}
		return Mathf.MoveTowards (m_alpha, target, Time.deltaTime / m_fade_time);
	}

	private void setShown (bool shown) {
		m_shown = shown;
		foreach (SpriteRenderer r in m_renderers) {
			r.enabled = shown;
		}
		if (m_animator != null) {
			m_animator.SetBool (PLAYING, shown);
		}
	}

	private void applyAlpha () {
		for (int i = 0; i < m_renderers.Length; ++i) {
			Color c = m_colours [i];
			m_renderers [i].color = new Color (c.r, c.g, c.b, c.a * m_alpha);
		}
	}
}
