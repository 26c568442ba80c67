using UnityEngine;

/// <summary>
/// Keeps hooks and bombs coming above the view while the player climbs, and speeds the player up
/// as the climb goes on. Each run starts over from the spawn hook.
/// </summary>
public class SpawnScript : MonoBehaviour {

	//Point hooks; GameManager also takes the spawn hook from this pool
	public ObjectPool m_hook_pool;
	//The pools of the other hook kinds (combo, jetpack, missile, pulling, second chance)
	public ObjectPool[] m_special_hook_pools;
	public ObjectPool m_bomb_pool;

	//The camera climb between two rows of hooks, in world units
	public float m_spacing = 2.0f;
	//How far above the top of the view a new row is placed, in world units
	public float m_spawn_offset = 0.5f;
	//Keeps hooks and bombs this far from the left and right edges, in viewport units
	public float m_edge_margin = 0.1f;
	//The chance that a row gets a hook of another kind instead of a point hook
	public float m_special_hook_chance = 0.15f;

	//No bombs until the rows are this far above the first one, in world units
	public float m_bomb_start_height = 6.0f;
	//The chance that a row also gets a bomb
	public float m_bomb_chance = 0.5f;
	//The least horizontal distance between a row's bomb and its hook, in world units
	public float m_bomb_hook_distance = 1.0f;

	//The camera climb between two speed increases of the player, in world units
	public float m_speed_up_climb = 15.0f;

	private bool m_running = false;
	private float m_first_row_y;
	private float m_next_row_y;
	private float m_start_camera_y;
	private float m_next_speed_up;
	private float m_bomb_delay_end;

	void Update () {
		if (GameManager.Instance.m_state != GameState.PLAYING) {
			// Play is over, so the next run starts from the spawn hook again.
			m_running = false;
			return;
		}

		Transform cam = Camera.main.transform;
		float top = Camera.main.ViewportToWorldPoint (new Vector3 (0.5f, 1, 0)).y;

		if (!m_running) {
			m_running = true;
			m_first_row_y = top + m_spawn_offset;
			m_next_row_y = m_first_row_y;
			m_start_camera_y = cam.position.y;
			m_next_speed_up = m_speed_up_climb;
			m_bomb_delay_end = 0;
		}

		// One row for each spacing the camera has climbed, so rows stay evenly spaced however far
		// the camera moves in a frame.
		while (m_next_row_y <= top + m_spawn_offset) {
			spawnRow (m_next_row_y);
			m_next_row_y += m_spacing;
		}

		if (m_speed_up_climb > 0 && cam.position.y - m_start_camera_y >= m_next_speed_up) {
			m_next_speed_up += m_speed_up_climb;
			GameManager.Instance.m_player.increaseSpeed ();
		}
	}

	/// <summary>
	/// Holds new bombs back for the given number of seconds.
	/// </summary>
	public void delayBombs(float seconds) {
		m_bomb_delay_end = Mathf.Max (m_bomb_delay_end, Time.time + seconds);
	}

	protected void spawnRow(float y) {
		float hook_x = randomX ();
		ObjectPool pool = m_hook_pool;
		if (m_special_hook_pools != null && m_special_hook_pools.Length > 0 && Random.Range (0f, 1f) < m_special_hook_chance) {
			ObjectPool special = m_special_hook_pools [Random.Range (0, m_special_hook_pools.Length)];
			if (special != null) {
				pool = special;
			}
		}
		place (pool, hook_x, y);

		if (m_bomb_pool != null && y - m_first_row_y >= m_bomb_start_height && Time.time >= m_bomb_delay_end &&
		    Random.Range (0f, 1f) < m_bomb_chance) {
			// A few tries at an x clear of the hook; the row goes without a bomb if none is.
			for (int i = 0; i < 5; ++i) {
				float bomb_x = randomX ();
				if (Mathf.Abs (bomb_x - hook_x) >= m_bomb_hook_distance) {
					place (m_bomb_pool, bomb_x, y);
					break;
				}
			}
		}
	}

	protected float randomX() {
		return Camera.main.ViewportToWorldPoint (new Vector3 (Random.Range (m_edge_margin, 1 - m_edge_margin), 0.5f, 0)).x;
	}

	protected void place(ObjectPool pool, float x, float y) {
		GameObject obj = pool.getObject ();
		if (obj == null) {
			return;
		}
		obj.transform.position = new Vector3 (x, y, 0);
		obj.transform.rotation = Quaternion.identity;
		obj.SetActive (true);
	}
}
