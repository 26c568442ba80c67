using UnityEngine;
using System.Collections;

public class ComboHookScript : HookScript {

	//Strings used to animate the hook
	protected const string DEPLOY_ANIMATION = "Hook Combo Deploy";
	protected const string READY = "Ready";

	/// <summary>
	/// The possible states of the hook. 
	/// </summary>
	protected enum HookState {
		IDLE, //Not On
		CHARGING, //Deploying the combo hook annimation
		DEACTIVATING, //Played after the player has hit a spike or has hung it too long
		USED, //After the player has detonated the spike
	}

	/// <summary>
	/// The current state of the spike.
	/// </summary>
	protected HookState m_state;
	/// <summary>
	/// Set to false once the player touches this hook, so it cannot be chosen again while it is
	/// charging.
	/// </summary>
	protected bool m_can_attach = true;

	/// <summary>
	/// Setup the spike to its initial state. Called after instantiation or re-enabling from the pool.
	/// </summary>
	public override void setup() {
		m_state = HookState.IDLE;
		m_animator.SetBool (READY, false);
		m_can_attach = true;
		base.setup ();
	}

	/// <summary>
	/// Callback called when the hook has been attached to by the player controller.
	/// </summary>
	public override void hookAttached() {
		// Only an idle hook starts charging, so grabbing the same hook again does nothing.
		if (m_state == HookState.IDLE) {
			m_state = HookState.CHARGING;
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
	protected override void onPlayerCollide (PlayerController player) {
		m_animator.SetBool (READY, true);

		if (m_state == HookState.IDLE) {
			playAnimation (ACTIVE_ANIMATION);
		}

		detachIfDestination (player);
		m_can_attach = false;
	}

	public void increaseCombo () {
		GameManager.Instance.IncrementCombo ();

		GameObject combo = GameManager.Instance.m_combo_pool.getObject ();
		combo.transform.position = transform.position + 
			new Vector3 (Random.Range(-0.5f,0.5f), Random.Range(-0.5f,0.5f), 0);
		combo.SetActive (true);
		StartCoroutine (hidePopup (combo));

		deactivate ();
	}

	/// <summary>
	/// Hides the pooled combo popup after 0.75 seconds and sends it back to its pool.
	/// </summary>
	private IEnumerator hidePopup (GameObject popup) {
		yield return new WaitForSeconds (0.75f);
		if (popup != null)
			popup.SetActive (false);
	}

	public override bool canBeAttachedTo () {
		return m_can_attach && m_state != HookState.DEACTIVATING && m_state != HookState.USED;
	}
}
