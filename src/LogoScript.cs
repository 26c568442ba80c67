/*
 * Hides and deactivates the logo 1.25 s after the game state first leaves NO_GAME; the Disabled
 * flag makes this start only once.
 */
using UnityEngine;
using System.Collections;

public class LogoScript : MonoBehaviour {
	
	private bool Disabled;
	
	IEnumerator DisableLogo ()
	{
		yield return new WaitForSeconds (1.25f);
		renderer.enabled = false;
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	protected void Update () {
		
		if(GameManager.Instance.m_state != GameState.NO_GAME && !Disabled)
		{
			Disabled = true;
			StartCoroutine("DisableLogo");
		}
	}
}
