using UnityEngine;

/// <summary>
/// The base class for every hook.
/// </summary>
public class HookScript : PoolableObject {

	//The animation strings
	protected const string IDLE_ANIMATION = "Hook Animator";
	protected const string ACTIVE_ANIMATION = "Active Animator";
	protected const string DEACTIVE_ANIMATION = "Deactivate Animator";
	protected const string USED_ANIMATION = "Used Animator";

	//The type of hook, set in the inspector
	public HookType m_hook_type;

	//Used by the spawn script
	protected bool m_seen = false;
	protected float m_delete_time = 0;

	//A quick refernce to the input script
	protected InputScript m_input_script;
	public GameObject Hook;

	//The animator used on the hook
	protected Animator m_animator;

	//The particle system is played when the hook is destroyed by the player
	protected ParticleSystem m_particle_system;

	//The speed at which the spike will rotate when it falls
	protected float m_fall_rotation;

	//The current offset of the animation
	public float m_offset;
	//The direction of the animation
	public float m_dir = -1;
	//The speed of the animation
	public float m_speed = 0.025f;
	//The maximum amount the hook can travel in one direction
	public float m_max_offset = 0.1f;
	
	/// <summary>
	/// Called when the object is enabled and when a new scene is loaded.
	/// </summary>
	protected  override void Awake() {
		base.Awake ();
		// Needs a main camera that has an InputScript; setup adds this hook to that script's list
		// of live hooks.
		m_input_script = Camera.main.GetComponent<InputScript> ();

		m_animator = GetComponent<Animator>();
		m_particle_system = GetComponentInChildren<ParticleSystem>();
	}
	
	/// <summary>
	/// Setup the spike to its initial state. Called after instantiation or re-enabling from the pool.
	/// </summary>
	public override void setup() {
		// Registers the hook as one that can be tapped; remove takes it off the list again.
		m_input_script.LiveHooks.Add (this);
		rigidbody2D.isKinematic = true;

		// A random start point and direction stop pooled hooks from all bobbing in step.
		m_offset = Random.Range (-m_max_offset, m_max_offset);
		if (Random.Range (0, 2) == 0) {
			m_dir *= -1;
		}
		
		playAnimation (IDLE_ANIMATION);

		m_seen = false;
		m_delete_time = 0;
		m_particle_system.Stop ();
	}

	/// <summary>
	/// Callback called when the hook has been attached to by the player controller.
	/// </summary>
	public virtual void hookAttached() {
		playAnimation (ACTIVE_ANIMATION);
	}

	/// <summary>
	/// Callback called when the hook has been released by the player controller.
	/// </summary>
	public virtual void hookDetached() {
		playAnimation (IDLE_ANIMATION);
	}

	/// <summary>
	/// Makes the object fall off the screen and deletes itself.
	/// </summary>
	protected virtual void Update () {
		if (GameManager.Instance.m_state != GameState.PLAYING) {
			return;
		}

		// Only disables the hook after it has dropped a quarter of a screen below the view and its
		// particles have finished, so the burst can play out.
		if (Camera.main.WorldToViewportPoint (transform.position).y < -0.25f && !m_particle_system.IsAlive()) {
			gameObject.SetActive(false);
			return;
		}

		if (!rigidbody2D.isKinematic) {
			//Fall until no longer on screen
			rigidbody2D.MoveRotation(rigidbody2D.rotation + m_fall_rotation * Time.deltaTime);
		} else {
			//Bobbing motion
			transform.position += new Vector3 (0, m_dir * m_speed * Time.deltaTime);
			m_offset += m_dir * m_speed * Time.deltaTime;
			if (Mathf.Abs (m_offset) >= m_max_offset) {
				m_dir *= -1;
			}
		}
	}

	public virtual Transform getDestinationPoint() {
		return Hook.transform;
	}
	
	/// <summary>
	/// Wrapper method to play animations on thes spike's animator.
	/// </summary>
	/// <param name="animation">Animation to play, should be a child of Idle_Root</param>
	protected void playAnimation(string animation) {
		if (m_animator != null) {
			m_animator.Play (animation);
		}
	}
	
	/// <summary>
	/// Overrided Unity method to check the collisions for each collider.
	/// </summary>
	/// <param name="Other">The other collider.</param>
	protected virtual void OnTriggerEnter2D (Collider2D Other) {
		// A kinematic body means the hook has not been deactivated yet, so a hook that is already
		// falling cannot be triggered again.
		if (Other.tag.Equals ("Player") && rigidbody2D.isKinematic &&
		    GameManager.Instance.m_state == GameState.PLAYING) {
			onPlayerCollide(Other.GetComponent<PlayerController>());
		}
	}
	
	/// <summary>
	/// Callback for when the player has collided with this gameObject. This will give the player a detonator charge.
	/// </summary>
	protected virtual void onPlayerCollide(PlayerController player) {
		deactivate();
		detachIfDestination (player);
	}

	protected void movementBobbing() {
		transform.position += new Vector3 (0, m_dir * m_speed * Time.deltaTime);
		m_offset += m_dir * m_speed * Time.deltaTime;
		if (Mathf.Abs (m_offset) >= m_max_offset) {
			m_dir *= -1;
		}
	}

	protected void fallSpin() {
		//Fall until no longer on screen
		rigidbody2D.MoveRotation(rigidbody2D.rotation + m_fall_rotation * Time.deltaTime);
	}

	/// <summary>
	/// Makes the object fall off the screen and deletes itself.
	/// </summary>
	protected virtual void deactivate () {
		playAnimation (DEACTIVE_ANIMATION);
		m_particle_system.Play ();
		audio.Play ();
		m_fall_rotation = Random.Range (-80f, 80f);
		rigidbody2D.isKinematic = false;
	}

	public override void remove() {
		base.remove();
		m_input_script.LiveHooks.Remove (this);
	}
	
	protected override void OnDisable () {
		base.OnDisable();
	}
	
	protected void detachIfDestination(PlayerController pc) {
		if (pc.isDestination(this)) {
			pc.detachHook();
		}
	}

	public virtual bool canBeAttachedTo() {
		// A hook stops being tappable as soon as deactivate makes it non-kinematic.
		return rigidbody2D.isKinematic;
	}
}
