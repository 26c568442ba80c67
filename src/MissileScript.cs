/*
 * Controls a pooled homing missile. Each time it is enabled, setup resets it to flying, restarts
 * its timer and launches it along its current rotation. While flying, Update turns it a limited
 * step toward its SpikeScript target. It deactivates if the target goes away or after 10 s. On
 * touching the target it detonates the target, stops and hides itself, and deactivates once its
 * particles die out. Update does not call the base Update, so the base off-screen check is not
 * used.
 */
using UnityEngine;

public class MissileScript : PoolableObject {
	
	protected const string EXPLODE = "Explode";
	
	protected enum MissileState : int
	{
		FLYING = 0,
		EXPLODING = 1,
	}
	
	public SpikeScript m_target;
	public ParticleSystem m_particles;
	
	public float m_travel_time = 1.0f;

	public float m_turn_angle = 0.05f;

	public float m_max_speed = 2.0f;
	public float m_turning_clamp = 0.15f;
		
	protected float m_time;
	public Vector3 m_start_pos;
	protected Animator m_animator;
	protected MissileState m_state;
	
	protected override void Awake()
	{
		m_animator = GetComponent< Animator >();
		base.Awake();
	}
	
	public override void setup ()
	{
		base.setup ();
		m_state = MissileState.FLYING;
		m_animator.SetBool(EXPLODE, false);
		m_time = 0f;
		m_start_pos = transform.position;

		m_particles.Play();
		renderer.enabled = true;

		// Rotation 0 sends the missile toward -x, and positive rotations turn that direction
		// counter-clockwise.
		rigidbody2D.velocity = Quaternion.AngleAxis(rigidbody2D.rotation, Vector3.forward) * Vector3.left * m_max_speed;
	}
	
	protected override void Update()
	{
		if(m_state == MissileState.FLYING)
		{
			//turn towards SpikeBall
			m_time += Time.deltaTime;


			if (m_target == null || !m_target.gameObject.activeSelf || !m_target.gameObject.activeInHierarchy || !m_target.collider2D.enabled)
			{
				Debug.Log("Disabled");
				rigidbody2D.velocity = Quaternion.AngleAxis(rigidbody2D.rotation, Vector3.forward) * Vector3.left * m_max_speed;
				gameObject.SetActive(false);
				return;
			}


			// This angle is unsigned, from 0 to 180. It is negated for targets above, so a target
			// up and to the left at (-1, 1) gives -45, which points the velocity at it.
			float turning_angle = Vector3.Angle(Vector3.left, (m_target.transform.position - transform.position));

			if (m_target.transform.position.y - transform.position.y > 0)
			{
				turning_angle *= (-1);
			}
			// Turns at most m_turning_clamp degrees per frame, so with the default 0.15 it turns
			// slowly.
			turning_angle = Mathf.MoveTowards(rigidbody2D.rotation, turning_angle, m_turning_clamp);
			rigidbody2D.MoveRotation(turning_angle);
			rigidbody2D.velocity = Quaternion.AngleAxis(rigidbody2D.rotation, Vector3.forward) * Vector3.left * m_max_speed;
			
			//disable after 10 seconds
			if (m_time >= 10.0f)
			{
				gameObject.SetActive(false);
			}
		}
		else if(!m_particles.IsAlive())
		{
			gameObject.SetActive(false);
		}
	}
	
	protected void OnTriggerEnter2D(Collider2D other)
	{
		//detonate on hit
		if(other.gameObject == m_target.gameObject)
		{			
			m_target.detonate();
			rigidbody2D.velocity = Vector2.zero;
			renderer.enabled = false;
			m_state = MissileState.EXPLODING;
			m_particles.Stop();
		}
	}
}
