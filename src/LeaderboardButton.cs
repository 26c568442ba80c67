/*
 * Menu button that, on release outside active play, opens the leaderboard screen, asking the local
 * user to sign in first if needed; sprite and bump always reset.
 */
using UnityEngine;

public class LeaderboardButton : MenuButton {
    public Sprite Up;
    public Sprite Down;

    private void OnMouseDown() {
        this.GetComponent<SpriteRenderer>().sprite = Down;
        bumpDown();
    }

	private void OnMouseUp() {
		this.GetComponent<SpriteRenderer>().sprite = Up;
		if (Manager.m_state != GameState.PLAYING) {
			if (Social.localUser.authenticated) {
				Social.ShowLeaderboardUI ();
			} else {
				Social.localUser.Authenticate (ProcessAuthentication);
			}
		}
		bumpUp();
	}

	/// <summary>
	/// Sign-in callback; the leaderboard opens only on success.
	/// </summary>
	void ProcessAuthentication (bool success) {
		if (success) {
			// ok user's authenticated, let's get the data
			Social.ShowLeaderboardUI(); 
		}
	}
}
