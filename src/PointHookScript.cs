using UnityEngine;

public class PointHookScript : HookScript {
	
	/// <summary>
	/// The possible states of the hook.
	/// </summary>
	protected enum HookState {
		IDLE, //Spike is not charged
		ACTIVE,
		DEACTIVATING,
		USED
	}
	
	//The current state of the spike
	protected HookState m_state;
	/// <summary>
	/// Setup the spike to its initial state. Called after instantiation or re-enabling from the pool.
	/// </summary>
	public override void setup() {
		m_state = HookState.IDLE;
		base.setup ();
	}
	
	/// <summary>
	/// Callback called when the hook has been attached to by the player controller.
	/// </summary>
	public override void hookAttached() {
		m_state = HookState.ACTIVE;
		base.hookAttached ();
	}

	/// <summary>
	/// Callback called when the hook has been released by the player controller.
	/// </summary>
	public override void hookDetached() {
		if (m_state == HookState.ACTIVE) {
			m_state = HookState.IDLE;
			base.hookDetached ();
		}
	}

	/// <summary>
	/// Makes the object fall off the screen and deletes itself.
	/// </summary>
	protected override void Update () {
		if (GameManager.Instance.m_state != GameState.PLAYING) {
			return;
		}

		switch (m_state) {
		case HookState.IDLE:
			idleUpdate();
			break;
		case HookState.ACTIVE:
			activeUpdate();
			break;
		case HookState.DEACTIVATING:
			deactiveUpdate();
			break;
		case HookState.USED:
			usedUpdate();
			break;
		default:
			break;
		}

		// This check runs after the state update, so a hook that is falling still spins on the
		// frame it gets disabled.
		if (Camera.main.WorldToViewportPoint (transform.position).y < -0.25f && !m_particle_system.IsAlive()) {
			gameObject.SetActive(false);
			return;
		}
	}

	#region Update Methods
	
	protected void idleUpdate() {
		movementBobbing ();
	}
	
	protected void activeUpdate() {
		movementBobbing ();
	}
	
	protected void deactiveUpdate() {
		fallSpin ();
	}

	protected void usedUpdate() {
		fallSpin ();
	}

	#endregion

	public override Transform getDestinationPoint() {
		return Hook.transform;
	}
	
	#region Collision Handlers

	protected override void onPlayerCollide (PlayerController player) {
		// Awards 1 point, multiplied by the current combo, before the base class deactivates the
		// hook.
		GameManager.Instance.IncrementScore (1);
		base.onPlayerCollide (player);
	}

	#endregion

	#region Deactivation Methods

	/// <summary>
	/// Makes the object fall off the screen and deletes itself.
	/// </summary>
	protected override void deactivate () {
		m_state = HookState.DEACTIVATING;
		base.deactivate ();
	}

	protected void used() {
		m_state = HookState.USED;
	}

	#endregion
}
