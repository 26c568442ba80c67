/*
 * Pooled cloud. setup gives it a random size from 0.4 to 0.6, mirrored half the time, and a random
 * sideways drift. Each frame it moves, turns back at the sides of the background camera's view,
 * and deactivates once it has been seen and has fallen below that view.
 */
using UnityEngine;

public class CloudScript : PoolableObject {
    public Vector3 m_velocity = Vector3.zero;
	private GameObject BGCamera;
	private bool Seen;
    /// <summary>
    /// Static, so one limit on horizontal speed applies to every cloud.
    /// </summary>
    public static float m_max_vel = 0.2f;

    protected override void Awake() {
        base.Awake();
        BGCamera = GameObject.Find("Background Camera");
    }

    public override void setup() {
        base.setup();
        float flipScale = Random.Range(0.4f, 0.6f);
        if (Random.Range(0.0f, 1.0f) >= 0.5f)
        {
            transform.localScale = new Vector3(flipScale, flipScale, 1);
        }
        else
        {
            transform.localScale = new Vector3(-flipScale, flipScale, 1);
        }
        m_velocity.x = Random.Range(-1.0f*m_max_vel, m_max_vel);
    }

	void Update ()
	{
		// Seen stops clouds that spawn outside the view from being deactivated before they have
		// ever appeared.
		if (!Seen)
		{
			if (renderer.isVisible)
            {
				Seen = true;
            }
		}
        transform.position += Time.fixedDeltaTime * m_velocity;
        //Cloud position relative to the camera position.
		Vector3 cloudpos = BGCamera.camera.WorldToViewportPoint(transform.position);
		if (Seen && cloudpos.y < -0.1f)
		{
			gameObject.SetActive(false);
		}
        //if out of screen sideways, then reverse velocity
        else if (cloudpos.x < 0 || cloudpos.x > 1)
        {
            // Reverses the whole velocity, which only has an x part after setup.
            m_velocity *= -1;
        }
	}
}
