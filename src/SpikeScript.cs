using UnityEngine;

/// <summary>
/// A pooled bomb. Touching it kills the player (or uses up a second chance); missiles and the
/// pulling hook detonate it. Its child carries the NearMissScript.
/// </summary>
public class SpikeScript : PoolableObject {

	protected const string EXPLODE = "Explode";
	protected const string NEAR_MISS = "NM";

	//Set by the missile hook once a missile is chasing this bomb
	public bool m_tracked_by_missile;

	//The bomb goes back to the pool once it is this far below the view, in viewport units
	public float m_exit_viewport_y = -0.25f;

	protected Animator m_animator;
	protected ParticleSystem m_particles;
	protected SpriteRenderer m_sprite;
	protected NearMissScript m_near_miss;
	protected bool m_exploding;

	protected override void Awake() {
		base.Awake ();
		m_animator = GetComponent<Animator> ();
		m_particles = GetComponentInChildren<ParticleSystem> ();
		m_sprite = GetComponent<SpriteRenderer> ();
		m_near_miss = GetComponentInChildren<NearMissScript> ();
	}

	/// <summary>
	/// Setup the bomb to its initial state. Called every time it is taken from the pool.
	/// </summary>
	public override void setup() {
		m_tracked_by_missile = false;
		m_exploding = false;

		collider2D.enabled = true;
		foreach (Renderer r in m_renderers) {
			r.enabled = true;
		}

		m_animator.SetBool (NEAR_MISS, false);
		m_animator.SetBool (EXPLODE, false);
		m_particles.Stop ();
		m_particles.Clear ();

		m_near_miss.setup ();
	}

	/// <summary>
	/// Waits for the explosion to finish, or for the bomb to drop below the view. PoolableObject's
	/// own check is not used, because a bomb placed above the view is not visible yet.
	/// </summary>
	protected override void Update() {
		if (m_exploding) {
			if (!m_particles.IsAlive ()) {
				gameObject.SetActive (false);
			}
			return;
		}

		if (Camera.main.WorldToViewportPoint (transform.position).y < m_exit_viewport_y) {
			gameObject.SetActive (false);
		}
	}

	protected void OnTriggerEnter2D(Collider2D other) {
		if (!m_exploding && other.tag.Equals ("Player") && GameManager.Instance.m_state == GameState.PLAYING) {
			other.GetComponent<PlayerController> ().die (true);
			detonate ();
		}
	}

	/// <summary>
	/// Blows the bomb up. It stops colliding at once, so missiles and the player leave it alone,
	/// and goes back to the pool when the explosion particles are over.
	/// </summary>
	public void detonate() {
		if (m_exploding) {
			return;
		}
		m_exploding = true;

		m_animator.SetBool (EXPLODE, true);
		m_particles.Play ();
		audio.Play ();

		collider2D.enabled = false;
		m_sprite.enabled = false;
		m_near_miss.disable ();
	}
}
