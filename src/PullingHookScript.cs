/*
 * Carries the player upward on a spring joint once they reach this hook as their chosen
 * destination. While joined, the hook's upward speed moves from m_pulling_speed.x to
 * m_pulling_speed.y over m_pulling_time. The player's sideways speed is damped, points are scored,
 * and any spike it touches is detonated. The ride ends through deactivate, either when the time
 * runs out or when the player lets go after contact. deactivate frees the player and lets the hook
 * fall.
 */
using UnityEngine;

public class PullingHookScript : HookScript {

	protected const string THRUST = "Thrust";

	/// <summary>
	/// How long the thruster pulls the player
	/// </summary>
	public float m_pulling_time;

	/// <summary>
	/// The amount the player moves vertically and horizontally
	/// </summary>
	public Vector2 m_pulling_speed = Vector2.zero;

	/// <summary>
	/// A dampner on the horizontal movement of the player
	/// </summary>
	public float m_x_damp = 0.9f;

	//The amount of time passed while the spring joint is attached
	protected float m_time = 0;
	protected bool m_collided = false;

	//A pointer to the spring joint
	protected SpringJoint2D m_spring_joint;

	protected float m_last_value = 0;

	protected enum HookState {
		IDLE,
		ACTIVE,
		THRUSTING,
		DEACTIVE
	}
	protected HookState m_state;
	
	public AudioClip m_jet_sound;
	public AudioClip m_point_sound;
	
	protected void Awake() {
		base.Awake ();
		m_spring_joint = GetComponent<SpringJoint2D> ();
	}
	
	public override void setup() {
		m_animator.SetBool (THRUST, false);
		m_collided = false;
		m_time = 0;
		m_last_value = 0;
		m_spring_joint.enabled = false;
		m_spring_joint.connectedBody = null;
		m_state = HookState.IDLE;
		base.setup ();
	}
	
	public override void hookAttached() {
		if (m_state == HookState.IDLE) {
			base.hookAttached ();
			m_state = HookState.THRUSTING;
		}
	}
	
	public override void hookDetached() {
		if (m_spring_joint.connectedBody != null) {
			// Puts back the player's mass, which onPlayerCollide raised to 10000.
			m_spring_joint.connectedBody.mass = 10;
		}
		m_spring_joint.connectedBody = null;
		m_spring_joint.enabled = false;

		// Letting go before contact leaves the hook in place and usable.
		if (m_collided) {
			//End movement
			deactivate();
		}
	}

	protected override void Update () {
		if (m_spring_joint.enabled && m_spring_joint.connectedBody != null) {
			m_time += Time.deltaTime;
			// Mathf.Lerp clamps the fraction to 0..1, so the speed stays at m_pulling_speed.y once
			// the time is reached.
			rigidbody2D.velocity = Vector2.up * (Mathf.Lerp (m_pulling_speed.x, m_pulling_speed.y, m_time/m_pulling_time));
			m_spring_joint.connectedBody.velocity = new Vector2 (m_spring_joint.connectedBody.velocity.x * m_x_damp, m_spring_joint.connectedBody.velocity.y);

			// m_last_value starts at 0, so a point is scored on the first frame and then about
			// every 0.25 s, at most once per frame. With m_pulling_time 1, points come at 0, 0.25,
			// 0.5, 0.75 and 1.
			if (m_time >= m_last_value * 0.25f) {
				GameManager.Instance.IncrementScore(1);
				AudioSource.PlayClipAtPoint(m_point_sound, transform.position);
				++m_last_value;
			}
			
			if (m_time >= m_pulling_time) {
				deactivate();
			}
		} else {
			// Without a joined player, the base class handles bobbing, falling and hiding off
			// screen.
			base.Update();
		}
	}

	protected override void OnTriggerEnter2D(Collider2D other) {
		//we should attach the player here
		base.OnTriggerEnter2D (other);

		// Spikes are detonated only while a player is attached.
		if (other.tag == "Spikes" && m_spring_joint.connectedBody != null) {
			other.GetComponent<SpikeScript> ().detonate();
		}
	}
	
	protected override void onPlayerCollide(PlayerController player) {
		//Lock the players position here
		if (!m_collided && player.isDestination (this)) {
			audio.clip = m_jet_sound;
			audio.Play ();
			m_collided = true;
			rigidbody2D.velocity = Vector2.up * m_pulling_speed.x;
			m_spring_joint.connectedBody = player.rigidbody2D;
			player.rigidbody2D.mass = 10000;
			m_spring_joint.enabled = true;
			player.rigidbody2D.isKinematic = false;
			m_animator.SetBool(THRUST, true);
		} else {
			deactivate();
		}
	}
	
	protected override void deactivate () {
		base.deactivate ();
		audio.Stop ();
		// m_collided is cleared before detachHook, so a hookDetached call back into this hook does
		// not run deactivate a second time.
		m_collided = false;
		if (m_spring_joint.connectedBody != null) {
			m_spring_joint.connectedBody.GetComponent<PlayerController>().detachHook();
		}
		m_spring_joint.connectedBody = null;
		m_spring_joint.enabled = false;

		// The falling hook's speed is capped at half of m_pulling_speed.y, so y = 8 allows at most
		// 4.
		rigidbody2D.velocity = Vector2.ClampMagnitude (rigidbody2D.velocity, m_pulling_speed.y/2.0f);

		m_state = HookState.DEACTIVE;
	}

	public override void remove() {
		base.remove ();
		if (m_spring_joint.connectedBody != null) {
			m_spring_joint.connectedBody.mass = 10;
		}
		m_spring_joint.connectedBody = null;
		m_spring_joint.enabled = false;
	}
}
