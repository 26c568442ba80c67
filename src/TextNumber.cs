using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows a number with digit sprites, one child SpriteRenderer per digit, side by side and centred
/// on this transform. The first child is the digit template; more digits are copies of it.
/// </summary>
public class TextNumber : MonoBehaviour {

	//The sprites of the digits 0 to 9
	public Sprite[] m_digits;
	//The distance between the centres of two digits, in local units
	public float m_spacing = 0.4f;
	//How long the digits stay on, and then off, while flashing
	public float m_flash_interval = 0.25f;
	//Set to make the digits blink on and off
	public bool m_is_flashing = false;

	private List<SpriteRenderer> m_digit_renderers;
	private Vector3 m_digit_position;
	private Color m_colour;
	private bool m_flash_visible = true;
	private float m_flash_time;

	void Awake () {
		init ();
	}

	void Update () {
		if (m_is_flashing) {
			m_flash_time += Time.deltaTime;
			if (m_flash_time >= m_flash_interval) {
				m_flash_time = 0;
				m_flash_visible = !m_flash_visible;
				applyColour ();
			}
		} else if (!m_flash_visible) {
			m_flash_visible = true;
			applyColour ();
		}
	}

	/// <summary>
	/// Shows n. Digits that are not needed are deactivated, not hidden by their renderers, since
	/// ComboTrackerScript turns every active child renderer on and off itself.
	/// </summary>
	public void setValue (int n) {
		init ();
		n = Mathf.Max (0, n);

		int count = 1;
		for (int rest = n / 10; rest > 0; rest /= 10) {
			++count;
		}

		SpriteRenderer template = m_digit_renderers [0];
		while (m_digit_renderers.Count < count) {
			GameObject copy = (GameObject)Instantiate (template.gameObject);
			copy.transform.parent = transform;
			copy.transform.localScale = template.transform.localScale;
			copy.transform.localEulerAngles = template.transform.localEulerAngles;
			m_digit_renderers.Add (copy.GetComponent<SpriteRenderer> ());
		}

		int value = n;
		for (int i = count - 1; i >= 0; --i) {
			SpriteRenderer digit = m_digit_renderers [i];
			digit.sprite = m_digits [value % 10];
			value /= 10;
			digit.transform.localPosition = new Vector3 ((i - (count - 1) / 2f) * m_spacing, m_digit_position.y, m_digit_position.z);
			digit.gameObject.SetActive (true);
		}
		for (int i = count; i < m_digit_renderers.Count; ++i) {
			m_digit_renderers [i].gameObject.SetActive (false);
		}

		applyColour ();
	}

	/// <summary>
	/// Shows 0 and stops flashing.
	/// </summary>
	public void resetValue () {
		m_is_flashing = false;
		m_flash_visible = true;
		m_flash_time = 0;
		setValue (0);
	}

	private void init () {
		if (m_digit_renderers != null) {
			return;
		}
		SpriteRenderer template = transform.GetChild (0).GetComponent<SpriteRenderer> ();
		m_digit_renderers = new List<SpriteRenderer> ();
		m_digit_renderers.Add (template);
		m_digit_position = template.transform.localPosition;
		m_colour = template.color;
	}

	/// <summary>
	/// Blinks by the alpha of the colour, so the renderers' enabled flags stay with their owners.
	/// </summary>
	private void applyColour () {
		Color colour = m_flash_visible ? m_colour : new Color (m_colour.r, m_colour.g, m_colour.b, 0);
		foreach (SpriteRenderer digit in m_digit_renderers) {
			digit.color = colour;
		}
	}
}
