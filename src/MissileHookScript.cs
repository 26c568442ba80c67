using UnityEngine;
using System.Collections.Generic;

public class MissileHookScript : HookScript {
	
	//Strings used to animate the hook
	protected const string READY = "Ready";
	
	/// <summary>
	/// The possible states of the hook. 
	/// </summary>
	protected enum HookState {
		IDLE, //Not On
		OPENING, 
		LAUNCHING, //Deploying the combo hook annimation
		DEACTIVATING, //Played after the player has hit a spike or has hung it too long
		USED, //After the player has detonated the spike
	}
	
	//The current state of the spike.
	protected HookState m_state;

	//The Spawn points for the missiles
	public Transform[] m_deploy_points;
	protected bool m_used = false;
	
	/// <summary>
	/// Setup the spike to its initial state. Called after instantiation or re-enabling from the pool.
	/// </summary>
	public override void setup() {
		m_state = HookState.IDLE;
		m_animator.SetBool (READY, false);
		m_used = false;
		base.setup ();
	}
	
	/// <summary>
	/// Callback called when the hook has been attached to by the player controller.
	/// </summary>
	public override void hookAttached() {
		if (m_state == HookState.IDLE) {
			m_state = HookState.OPENING;
			base.hookAttached ();
		}
	}
	
	/// <summary>
	/// Callback called when the hook has been released by the player controller.
	/// </summary>
	public override void hookDetached() {
	}
	
	/// <summary>
	/// Makes the object fall off the screen and deletes itself.
	/// </summary>
	protected override void deactivate () {
		m_state = HookState.DEACTIVATING;
		m_particle_system.Play ();
		audio.Play ();
		m_fall_rotation = Random.Range (-80f, 80f);
		rigidbody2D.isKinematic = false;
	}
	
	/// <summary>
	/// Callback for when the player has collided with this gameObject. This will give the player a detonator charge.
	/// </summary>
	protected override void onPlayerCollide(PlayerController player) {
		m_animator.SetBool (READY, true);

		if (m_state == HookState.IDLE) {
			playAnimation (ACTIVE_ANIMATION);
		}

		detachIfDestination (player);
		m_used = true;
	}

	protected void launchMissiles() {
		playAnimation ("Hook Missile Launching");

		GameObject missile = null;

		List<Transform> deploy_points = getDeployList ();
		Transform deploy_point = null;

		int target_index = 0;

		// Each spike that is active and not yet targeted gets one missile, and is then marked so
		// that no later launch targets it again.
		foreach (SpikeScript spike in FindObjectsOfType<SpikeScript> ()) {
			if (spike == null || !spike.gameObject.activeSelf || spike.m_tracked_by_missile) {
				continue;
			}
			missile = GameManager.Instance.m_missile_pool.getObject();
			missile.GetComponent<MissileScript>().m_target = spike;

			// Deploy points are used without repeats until all are taken, then the full list is
			// loaded again; with 3 points, the 4th missile starts a new round.
			if (deploy_points == null || deploy_points.Count == 0) {
				deploy_points = getDeployList ();
			}
			target_index = Random.Range(0, deploy_points.Count);
			deploy_point = deploy_points[target_index];
			deploy_points.RemoveAt(target_index);
			missile.transform.position = deploy_point.position;
			missile.transform.rotation = deploy_point.rotation;
			missile.SetActive(true);

			spike.m_tracked_by_missile = true;
		}

		// Delays bombs by 1 after the launch; the unit depends on the spawn script.
		GameManager.Instance.m_spawn_script.delayBombs (1);
		deactivate ();
	}

	protected List<Transform> getDeployList() {
		return new List<Transform> (m_deploy_points);
	}

	public override bool canBeAttachedTo() {
		// Stays tappable while launching, since only a collision with the player sets m_used.
		return !m_used;
	}
}
