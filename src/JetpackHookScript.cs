using UnityEngine;

public class JetpackHookScript : HookScript {
	
	protected const string USED = "Used";

	//How long the jetpack will last
	public float m_jetpack_time;

	/// <summary>
	/// Setup the spike to its initial state. Called after instantiation or re-enabling from the pool.
	/// </summary>
	public override void setup() {
		// The animator flag is cleared before the base setup plays the idle animation.
		m_animator.SetBool (USED, false);
		base.setup ();
	}

	/// <summary>
	/// Callback called when the hook has been attached to by the player controller.
	/// </summary>
	public override void hookAttached() {
	}

	/// <summary>
	/// Callback called when the hook has been released by the player controller.
	/// </summary>
	public override void hookDetached() {
	}

	/// <summary>
	/// Callback for when the player has collided with this gameObject. This will give the player a detonator charge.
	/// </summary>
	protected override void onPlayerCollide(PlayerController player) {
		player.pickupJetpack (m_jetpack_time);
		m_animator.SetBool (USED, true);
		base.onPlayerCollide (player);
	}

	/// <summary>
	/// Makes the object fall off the screen and deletes itself.
	/// </summary>
	protected override void deactivate () {
		// Unlike the base, no deactivate animation is played here, so the USED flag set on
		// collision controls what the animator shows.
		m_particle_system.Play ();
		audio.Play ();
		m_fall_rotation = Random.Range (-80f, 80f);
		rigidbody2D.isKinematic = false;
	}
}
