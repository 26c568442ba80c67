using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles the input for the game. Currently only wroks on touch devices.
/// </summary>
public class InputScript : MonoBehaviour {

	private GameManager Manager;
	private PlayerController PC;

	//The live hooks this input script can use to give to the player
	public List<HookScript> LiveHooks = new List<HookScript>();

	//Checks whether the list has been cleared
	private bool Cleared = true;
	/// <summary>
	/// The max distance from the player the touch can maximally be.
	/// </summary>
	public float TouchDistance = 50;

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () {
		Manager = GetComponent<GameManager>();
		PC = Manager.m_player.GetComponent<PlayerController>();
	}
	
	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	void Update () {
		//Clear the list if the player has lost
		if (Manager.m_state != GameState.PLAYING && !Cleared) {
			Cleared = true;
			// The list is emptied only once after play ends, and again only after a touch has come
			// in during play.
			LiveHooks.Clear ();
		}

		if (Manager.m_state != GameState.PLAYING) {
			return;
		}

		if (Input.touchCount == 0) {
			return;
		}
		Cleared = false;

		// Only the first touch counts, and only on the frame it begins, so dragging a finger never
		// picks a new hook.
		Touch touch = Input.touches [0];
		//If the player slides while pressing the screen, it won't call if not enabled
		if (touch.phase == TouchPhase.Began) {
		
			//Find the closest hook to touch
			HookScript hook = null;
			// Starting at twice the range makes sure any hook within TouchDistance beats this
			// first value.
			float distance = TouchDistance * 2;

			foreach (HookScript hs in LiveHooks) {
				//Skip this hook if it has been destroyed
				if (hs == null || hs.gameObject == null) {
					continue;
				}
				if (!hs.canBeAttachedTo()) {
					continue;
				}

				// Distance is in screen pixels, so the default range of 50 is 50 pixels.
				float d = Vector2.Distance(touch.position, Camera.main.WorldToScreenPoint(hs.transform.position));
				//If the Touch distance is greater than d, and distance is greater than... d
				if (TouchDistance >= d && distance > d) {
					distance = d;
					hook = hs;
				}
			}

			//If the closest hook is in range, set the destination
			if (hook != null) {
				PC.setDestination(hook);
			}
		}
	}
}
