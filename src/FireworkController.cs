/*
 * Moves one firework through two phases. In flight, it picks a random flight time and start
 * velocity, blends its velocity toward m_vel_lifetime each frame and moves itself. At detonation
 * it switches the animator and sound, then destroys itself after a second phase. m_life is the
 * shared clock: Update adds frame time, flyingUpdate resets it to zero at detonation, and both
 * phases compare it to the same m_selected_time, so the explosion lasts as long as the flight did.
 */
using UnityEngine;

public class FireworkController : MonoBehaviour
{
    public enum FireworkState
    {
        FLYING,
        EXPLODING,
    }
    
    // Preset
    public float m_life;
    public Vector2 m_max_life = Vector2.zero;
    public Vector3 m_velocity = Vector3.up;
    public Vector3 m_start_velocity = Vector3.zero;
    public Vector2 m_vel_x_limit = Vector2.zero;
    public Vector2 m_vel_y_limit = Vector2.zero;
    public Vector3 m_vel_lifetime = Vector3.zero;
    protected float m_selected_time;
    public FireworkState m_state;
    public Animator m_animator;
    public AudioClip m_launch_clip;
    public AudioClip m_detonate_clip;
    
    void Start()
    {
        // Float Random.Range includes both bounds, so equal x and y give a fixed flight time.
        m_selected_time = Random.Range(m_max_life.x, m_max_life.y);
        m_start_velocity.x = Random.Range(m_vel_x_limit.x, m_vel_x_limit.y);
        m_start_velocity.y = Random.Range(m_vel_y_limit.x, m_vel_y_limit.y);
        m_animator.SetBool("Exploded", false);
        // Integer Random.Range excludes its upper bound, so Color is one of 0 to 3.
        m_animator.SetInteger("Color", Random.Range(0, 4));
        audio.clip = m_launch_clip;
        audio.Play();
    }

    void Update()
    {
        m_life += Time.deltaTime;

        switch (m_state)
        {
            case FireworkState.FLYING:
                flyingUpdate();
                break;
            case FireworkState.EXPLODING:
                explodingUpdate();
                break;
        }
    }

    void flyingUpdate()
    {
        if (m_life > m_selected_time)
        {
            m_state = FireworkState.EXPLODING;
            m_life = 0;
            m_animator.SetBool("Exploded", true);
            audio.Stop();
            audio.clip = m_detonate_clip;
            audio.Play();
        }

        // Slerp clamps its factor to 0..1, so the velocity reaches m_vel_lifetime at the end of
        // the flight. For example, with m_selected_time 2 and m_life 1, the velocity is halfway
        // along the arc. On the detonation frame m_life has just been reset, so that last step
        // uses the start velocity.
        m_velocity = Vector3.Slerp(m_start_velocity, m_vel_lifetime, m_life / m_selected_time);
        transform.position += m_velocity * Time.deltaTime; 
    }

    void explodingUpdate()
    {
        // Because m_life was reset at detonation, the exploding phase also lasts m_selected_time
        // seconds before the object is removed.
        if (m_life >= m_selected_time)
        {
            Destroy(gameObject);
        }
    }
}
