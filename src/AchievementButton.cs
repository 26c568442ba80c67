/*
 * Menu button that shows its pressed sprite on press and, on release outside active play, opens
 * the achievements screen, asking the local user to sign in first if needed.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementButton : MenuButton {
    public Sprite Up;
    public Sprite Down;

    private void OnMouseDown() {
        this.GetComponent<SpriteRenderer>().sprite = Down;

    }

	private void OnMouseUp() {
		if (Manager.m_state != GameState.PLAYING) {
			this.GetComponent<SpriteRenderer>().sprite = Up;
			if (Social.localUser.authenticated) {
				Social.ShowAchievementsUI (); 
			} else {
				Social.localUser.Authenticate (ProcessAuthentication);
			}
		}
	}

	/// <summary>
	/// Sign-in callback; the achievements screen opens only on success, and a failed sign-in does
	/// nothing.
	/// </summary>
	void ProcessAuthentication (bool success) {
		if (success) {
			// ok user's authenticated, let's get the data
			Social.ShowAchievementsUI(); 
		}
	}
}
