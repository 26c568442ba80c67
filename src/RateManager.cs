using UnityEngine;
using NordeVex.Util;

/// <summary>
/// Asks the player to rate the game every few menu visits until they have gone to rate it. Sits on
/// the popup itself, which is shown and hidden by its renderers and collider so Update keeps running.
/// </summary>
public class RateManager : MonoBehaviour {

	private const string VISITS_KEY = "RateVisits";
	private const string RATED_KEY = "RateDone";

	//The popup shows on every this many menu visits
	[SerializeField] private int m_visits_per_prompt = 5;
	//The store listing a tap on the popup opens
	[SerializeField] private string m_store_url = "market://details?id=YOUR_PACKAGE_NAME";

	private Renderer[] m_renderers;
	private bool m_showing = false;
	private GameState m_shown_state;

	void Awake () {
		m_renderers = GetComponentsInChildren<Renderer> ();
		setShown (false);
	}

	void Update () {
		// Leaving the screen the popup was shown on hides it unanswered.
		if (m_showing && GameManager.Instance.m_state != m_shown_state) {
			setShown (false);
		}
	}

	/// <summary>
	/// Counts one menu visit and says whether the popup is due on it.
	/// </summary>
	public bool isRatePromptTime () {
		if (PlayerPrefs.GetInt (RATED_KEY, 0) == 1 || m_visits_per_prompt <= 0) {
			return false;
		}
		int visits = PlayerPrefs.GetInt (VISITS_KEY, 0) + 1;
		PlayerPrefs.SetInt (VISITS_KEY, visits);
		PlayerPrefs.Save ();
		return visits % m_visits_per_prompt == 0;
	}

	public void showRatePopup () {
		m_shown_state = GameManager.Instance.m_state;
		setShown (true);
	}

	/// <summary>
	/// A tap on the popup opens the store listing and ends the prompts for good.
	/// </summary>
	void OnMouseUp () {
		if (!m_showing) {
			return;
		}
		PlayerPrefs.SetInt (RATED_KEY, 1);
		PlayerPrefs.Save ();
		setShown (false);
		DockyardUtils.showStoreListing (m_store_url);
	}

	private void setShown (bool shown) {
		m_showing = shown;
		foreach (Renderer r in m_renderers) {
			r.enabled = shown;
		}
		collider2D.enabled = shown;
	}
}
