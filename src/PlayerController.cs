/*
 * Drives the player through its WAITING, GRAPPLING, FALLING, DYING and DEAD states. setDestination
 * makes the body kinematic and pulls it toward a hook at m_speed. detachHook turns the grapple
 * movement into a launch velocity and hands the player back to physics. Update kills a player who
 * stays off screen below the camera, draws the grapple line and arm while grappling, and otherwise
 * retracts the arm and runs down the jetpack. A bomb death uses up a second chance if there is
 * one. The died coroutine moves the game state to PLAYER_DIED and later GAME_OVER.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour {

	/// <summary>
	/// The prefs value under this key holds the digits of every arm index seen so far.
	/// </summary>
	const string CHARACTER_SEEN_KEY = "CSeen";
	const string OFFSCREEN_KEY = "OffScreen";

	const string achieve_multi_character = "MULTI_CHARACTER_ACHIEVEMENT_ID";
	const string achieve_off_screen = "OFF_SCREEN_ACHIEVEMENT_ID";
	
	public Vector2 m_speed_range = new Vector2(4.0f, 10.0f);
	public float m_speed_increase = 0.5f;
	
	public float m_jetpack_gravity_scale = 0.5f;

	private float m_speed = 5.0f;

	public PlayerState m_state = PlayerState.WAITING;
	public Sprite[] m_arms;

	public AudioClip m_fall_sound;
	public AudioSource m_jetpack_source;

	public Transform m_character;
	public SpriteRenderer m_body_renderer;
	public SpriteRenderer m_arm_renderer;
	public SpriteRenderer m_jetpack_renderer;
	public SpriteRenderer m_second_chance_renderer;

	private LineRenderer m_grapple_line;
	private Material m_line_material;
	private Transform m_hook_location;
	private HookScript m_destination;
	private GameObject m_hook_end;
	private bool m_is_hook_set = false;

	private bool m_arm_enabled;
	private float m_arm_angular_velocity;

	private ParticleSystem m_gun_particles;
	private Vector3 m_start_position = Vector3.zero;
	private float m_start_time;
	private float m_left_time;
	private bool m_seen;
	private string m_character_seen = string.Empty;

	private bool m_acheivement;
	private Animator m_animator;
	private bool m_has_second_chance = false;
	private float m_jetpack_time;
	
	void Awake()
	{
		m_animator = GetComponent< Animator >();
		m_hook_location = m_arm_renderer.transform.FindChild("HookLoc");
		m_gun_particles = m_arm_renderer.transform.Find("HookParticles").particleSystem;
		m_gun_particles.renderer.sortingLayerName = m_body_renderer.sortingLayerName;
		m_gun_particles.renderer.sortingOrder = 1;
		
		m_grapple_line = m_hook_location.renderer as LineRenderer;
		m_grapple_line.enabled = false;
		m_line_material = m_grapple_line.material;
		m_hook_end = GameObject.FindGameObjectWithTag("HookEnd");

		// Reads the value back as written by bool.ToString, and defaults to false when it was
		// never saved.
		m_acheivement = bool.Parse(PlayerPrefs.GetString(OFFSCREEN_KEY, false.ToString()));
	}
	
	public bool isDestination(HookScript other)
	{
		return (m_destination == other);
	}
	
	public void setDestination(HookScript destination)
	{
		// Ignores calls outside play, null or inactive hooks, and the hook already in use.
		if(GameManager.Instance.m_state != GameState.PLAYING || destination == null || !destination.gameObject.activeSelf)
		{
			return;
		}
		
		if(isDestination(destination))
		{
			return;
		}
		
		if(m_destination != null)
		{
			// The previous hook is told it is detached before the new one takes over.
			m_destination.hookDetached();
		}

		m_is_hook_set = false;

		rigidbody2D.isKinematic = true;

		if (m_jetpack_source.isPlaying)
		{
			m_jetpack_source.Stop();
		}

		// The start position and time are read by detachHook to estimate a launch velocity.
		m_start_position = transform.position;
		m_start_time = Time.time;
		
		m_state = PlayerState.GRAPPLING;
		m_destination = destination;
		if(!m_arm_enabled)
		{
			m_arm_enabled = true;
			m_arm_renderer.enabled = true;
		}
		adjustArms(destination.getDestinationPoint().position);
		adjustHook(destination.getDestinationPoint().position);
		m_gun_particles.Play();
		destination.hookAttached();
		m_animator.SetBool("Moving", true);
		m_animator.SetBool("Falling", false);
		audio.Play();
	}
	
	public void die(bool bomb = false)
	{
		// A bomb hit with a second chance only removes the shield. Otherwise death starts only
		// from GRAPPLING or FALLING, so repeated calls while dying, dead or waiting do nothing.
		if (bomb && m_has_second_chance)
		{
			removeSecondChance();
		}
		else if (m_state == PlayerState.GRAPPLING || m_state == PlayerState.FALLING)
		{
			StartCoroutine(died(bomb));
		}
	}
	
	protected IEnumerator died(bool bomb)
	{	
		if(m_destination != null)
		{
			// detachHook briefly sets FALLING; this is overwritten on the next line.
			detachHook();
		}
		m_state = PlayerState.DYING;

		if (GameManager.Instance.m_state != GameState.PLAYING && m_state == PlayerState.DYING)
		{
			yield break;
		}

		// reset clears the destination, particles, line and arm.
		reset ();
		GameManager.Instance.m_state = GameState.PLAYER_DIED;
		if (bomb )
		{
			rigidbody2D.isKinematic = true;
			m_animator.SetBool("Dead", true);

			if (m_jetpack_source.isPlaying)
			{
				m_jetpack_source.Stop();
			}

			yield return new WaitForSeconds (1.5f);
			// The negative y scale flips the player upside down before the body falls with gravity
			// 1.
			transform.localScale = new Vector3(0.4f, -0.4f, 1);
			rigidbody2D.isKinematic = false;
			rigidbody2D.mass = 10;
			rigidbody2D.gravityScale = 1;
			AudioSource.PlayClipAtPoint(m_fall_sound, transform.position);
		}
		yield return new WaitForSeconds (1f);
		m_animator.SetBool("Dead", false);
		m_animator.SetBool("Moving", false);
		m_animator.SetBool("Falling", false);
		// Reaches DEAD 1 s after the fall starts, or 2.5 s after a bomb, and then GAME_OVER 1 s
		// later.
		m_state = PlayerState.DEAD;
		
		yield return new WaitForSeconds (1f);
		GameManager.Instance.m_state = GameState.GAME_OVER;
		m_state = PlayerState.WAITING;
	}
	
	#region Setup
	
	/// <summary>
	/// Calls removeSecondChance and disableJetPack last, which also resets the gravity scale to 1
	/// and turns off the Jetpack animation.
	/// </summary>
	public void setup()
	{
		transform.localScale = new Vector3(0.4f, 0.4f, 1);
		rigidbody2D.isKinematic = true;
		m_state = PlayerState.WAITING;
		m_speed = m_speed_range.x;
		reset();
		pickColor();
		m_left_time = 0;
		removeSecondChance();
		disableJetPack();
	}
	
	protected void reset()
	{
		m_destination = null;
		m_gun_particles.Stop();
		m_gun_particles.Clear();
		m_hook_location.particleSystem.Stop();
		m_hook_location.particleSystem.Clear();
		m_grapple_line.enabled = false;
		m_hook_end.renderer.enabled = false;
		
		if(m_arm_enabled)
		{
			m_arm_enabled = false;
			m_arm_renderer.enabled = false;
		}
	}
	
	protected void pickColor()
	{
		int rand_num = Random.Range(0, m_arms.Length);
		m_animator.SetInteger ("Colour", rand_num);
		m_arm_renderer.sprite = m_arms[rand_num];

		m_character_seen = PlayerPrefs.GetString (CHARACTER_SEEN_KEY);

		// Adds the index's digits only if the string does not already contain them. The
		// multi-character achievement needs digits 0 through 3 all seen, so it needs at least four
		// arms.
		if (!m_character_seen.Contains(rand_num.ToString()))
		{
			m_character_seen += rand_num.ToString();
			PlayerPrefs.SetString(CHARACTER_SEEN_KEY, m_character_seen);
		}

		if (m_character_seen.Contains("0") && m_character_seen.Contains("1") && 
		    m_character_seen.Contains("2") && m_character_seen.Contains("3") && Social.localUser.authenticated)
		{
			Social.ReportProgress (achieve_multi_character, 100.0f, (bool success) => {});
		}
	}
	
	#endregion
	
	public void detachHook()
	{
		m_state = PlayerState.FALLING;

		m_animator.SetBool("Moving", false);
		m_animator.SetBool("Falling", true);
		
		float vel_mod = 1.0f;
		// While a jetpack is active, the launch speed cap is halved.
		if (m_jetpack_time > 0)
		{
			vel_mod = .5f;
		}
		
		if(rigidbody2D.isKinematic)
		{
			// The velocity is the average speed since the grapple began, slowed by 1.5. For
			// example, moving (3, 4) in 0.5 s gives (4, 5.33), magnitude about 6.67, which is
			// clamped to m_speed.
			float x_vel = (transform.position.x - m_start_position.x) / ((Time.time - m_start_time) * 1.5f);
			float y_vel = (transform.position.y - m_start_position.y) / ((Time.time - m_start_time) * 1.5f);
				
			Vector2 velocity = new Vector2(x_vel, y_vel);	
			rigidbody2D.velocity = Vector2.ClampMagnitude(velocity, m_speed * vel_mod);
		}
		else
		{
			// A body that was not kinematic keeps its own velocity, capped at twice m_speed.
			rigidbody2D.velocity = Vector2.ClampMagnitude(rigidbody2D.velocity, m_speed * 2f * vel_mod);
		}
		
		rigidbody2D.isKinematic = false;
		m_hook_location.particleSystem.Stop();
		m_hook_location.particleSystem.Clear();
		m_grapple_line.enabled = false;
		m_hook_end.renderer.enabled = false;
		m_destination.hookDetached();
		m_destination = null;
	}
	
	protected void Update()
	{
		if(GameManager.Instance.m_state == GameState.PLAYING)
		{
			//off screen check
			if(m_state == PlayerState.DYING || m_state == PlayerState.DEAD)
			{
				return;
			}
			
			
			
			// m_seen stops off-screen deaths before the player has first appeared. m_left_time is
			// 0 while visible and otherwise holds the time the player left view.
			if(m_body_renderer.isVisible)
			{
				if (!m_seen)
				{
					m_seen = true;
				}

				// Coming back into view after having left grants the off-screen achievement once,
				// and saves it so later sessions skip it.
				if (m_left_time > 0  && !m_acheivement && GameManager.Instance.m_state == GameState.PLAYING && Social.localUser.authenticated)
				{
					m_acheivement = true;
					PlayerPrefs.SetString(OFFSCREEN_KEY, m_acheivement.ToString());
					Social.ReportProgress(achieve_off_screen, 100.0f, (bool success) => {});
				}

				m_left_time = 0.0f;
			}
			else if(m_seen)
			{
				if(m_left_time == 0)
				{
					m_left_time = Time.time;
					return;
				}
				else if(Time.time - m_left_time > 0.25f && m_state != PlayerState.GRAPPLING)
				{
					if (Camera.main.transform.position.y > transform.position.y)
					{
						AudioSource.PlayClipAtPoint(m_fall_sound, transform.position);
						die();
						return;
					}
				}
			}
			
			
			if(m_state == PlayerState.GRAPPLING && m_destination != null)
			{
				//update hook and grapple
				Vector3 hook_destination = m_destination.getDestinationPoint().position;
				
				
				//don't update arm angle for kinematic grapples
				if (!rigidbody2D.isKinematic)
				{
					adjustArms(hook_destination);
					m_is_hook_set = false; 
				}
				 
				
				
				m_grapple_line.enabled = true;
				m_grapple_line.SetPosition(0, m_hook_location.position);
				m_grapple_line.SetPosition(1, hook_destination);
				// Tiles the line texture by on-screen length: 240 pixels gives a scale of 30, so
				// one repeat every 8 pixels.
				m_line_material.mainTextureScale = 
					new Vector2(Vector2.Distance(Camera.main.WorldToScreenPoint(m_hook_location.position), 
					                           Camera.main.WorldToScreenPoint(hook_destination)) / 8f, 1);

				adjustHook(hook_destination);
				 
				if(!m_hook_location.particleSystem.isPlaying)
				{
					m_hook_location.particleSystem.Play();
				}
				
				if(rigidbody2D.isKinematic)
				{
					// A kinematic grapple moves the player straight at the hook by m_speed units
					// per second.
					transform.position = Vector3.MoveTowards(transform.position, 
					                                           hook_destination,
					                                           m_speed * Time.deltaTime);
				}

			}
			else
			{
				//arm retraction
				m_arm_renderer.transform.localEulerAngles = 
					new Vector3(0, 0, Mathf.SmoothDampAngle(m_arm_renderer.transform.localEulerAngles.z, 334f, ref m_arm_angular_velocity, 0.05f));		

				// The jetpack time only drains here, outside grappling. When it drops below zero,
				// the next frame calls disableJetPack.
				if(m_jetpack_time > 0)
				{
					m_jetpack_time -= Time.deltaTime;

					if (!m_jetpack_source.isPlaying)
					{
						m_jetpack_source.Play();
					}

					if(m_jetpack_time == 0)
					{
						m_jetpack_time = -1;
					}
				}
				else if(m_jetpack_time < 0)
				{
					disableJetPack();
				}
			}
		}
	}
	
	protected void adjustArms(Vector3 dest_pos)
	{
		m_hook_location.localScale = new Vector3(5f, 5f, 1f);
		Vector3 new_pos = Vector3.zero;
		float rotMod = 1;
		float character_mod = 1;
		
		// character_mod is -1 when the hook is left of the player or level with it. The
		// character's x scale becomes -1 for a hook to the right and 1 for a hook to the left.
		if(dest_pos.x <= transform.position.x)
		{
			character_mod = -1;
		}
		
		// A hook above the arm uses the lower arm position and negates the rotation. The rotation
		// is the unsigned angle between the facing direction and the hook.
		if(m_arm_renderer.transform.position.y <= dest_pos.y)
		{
			new_pos = new Vector3(.26528f, -.05847931f, 0);
			rotMod = -1;
		}
		else
		{
			new_pos = new Vector3(.2004692f, .1438427f, 0);
		}
		
		Vector3 new_scale = new Vector3(1 * -character_mod, 1, 1);
		if(m_character.localScale != new_scale)
		{
			m_character.localScale = new_scale;
		}
		
		m_arm_renderer.transform.localPosition = new_pos;
		m_arm_renderer.transform.localEulerAngles = new Vector3(0 , 0, 
			rotMod * Vector2.Angle(Vector2.right * character_mod, dest_pos - m_arm_renderer.transform.position));
	}
	
	protected void adjustHook(Vector3 dest_pos)
	{
		m_is_hook_set = true;

		m_hook_end.renderer.enabled = true;
		m_hook_end.transform.position = dest_pos;
		
		// The angle from up is negated for hooks to the right. For a hook directly right this
		// gives -90, which turns the sprite's up toward the hook.
		float angle = Vector3.Angle(dest_pos - m_hook_location.position, Vector3.up);
		if (dest_pos.x > m_hook_location.position.x)
		{
			angle *= -1;
		}
		m_hook_end.transform.localEulerAngles = new Vector3(0, 0, angle);
	}
	
	public void increaseSpeed()
	{
		// Steps the speed up and caps it. With range (4, 10) and step 0.5, a speed of 9.8 becomes
		// 10.3, which is then set to 10.
		if (m_speed < m_speed_range.y)
		{
			m_speed += m_speed_increase;
			if (m_speed > m_speed_range.y)
			{
				m_speed = m_speed_range.y;
			}
		}
	}
	
	public void addSecondChance()
	{
		m_has_second_chance = true;
		m_second_chance_renderer.gameObject.SetActive(true);
	}
	
	protected void removeSecondChance()
	{
		m_has_second_chance = false;
		m_second_chance_renderer.gameObject.SetActive(false);
	}
	
	public void pickupJetpack(float time)
	{
		// Lowering the gravity scale makes the fall slower for as long as the jetpack lasts.
		m_jetpack_time = time;
		rigidbody2D.gravityScale = m_jetpack_gravity_scale;
		m_animator.SetBool("Jetpack", true);
		m_jetpack_renderer.gameObject.SetActive(true);
	}

	protected void disableJetPack()
	{
		// Setting the time to 0 stops both jetpack branches in Update until the next pickup.
		m_jetpack_time = 0;
		rigidbody2D.gravityScale = 1;
		m_animator.SetBool("Jetpack", false);
		m_jetpack_source.Stop();
		m_jetpack_renderer.gameObject.SetActive(false);
		m_jetpack_renderer.sprite = null;
	}
	
	public enum PlayerState : int
	{
		WAITING = 0,
		GRAPPLING = 1,
		FALLING = 2,
		DYING = 3,
		DEAD = 4,
	}
}
