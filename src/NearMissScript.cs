/*
 * Registers a near miss when the Player leaves this trigger during play. It sets the animator
 * flag, plays a sound, increments the combo and shows pooled text 0.33 above, tilted randomly
 * within ±TextRotation, for 0.75 s. setup rearms it for reuse, and disable hides the text early.
 */
using UnityEngine;
using System.Collections;

public class NearMissScript : MonoBehaviour {
	
	private const string NEAR_MISS_TIME = "NM";
	
	private GameManager Manager;
	public bool m_near_missed;
	public GameObject NearMissText;
	private bool TextExists;
	public float TextRotation = 45;
	private float Vel;
	private Animator Anim;
	
	// Use this for initialization
	private void Start () {
		Manager = Camera.main.GetComponent<GameManager> ();
		Anim = GetComponentInParent<Animator> ();
	}
	
	public void setup()
	{
		TextExists = false;
		m_near_missed = false;
	}
	
	private void OnTriggerExit2D(Collider2D Other)
	{
		if(m_near_missed)
		{
			return;
		}
		
		// The flag is read from the parent animator, so no near miss counts while it is set. This
		// script only ever sets it to true.
		if (Other.tag.Equals ("Player") && Manager.m_state == GameState.PLAYING && !Anim.GetBool (NEAR_MISS_TIME))
		{
			Anim.SetBool(NEAR_MISS_TIME, true);
			audio.Play ();
			Manager.IncrementCombo ();
			NearMissText = Manager.m_nearmiss_pool.getObject();
			NearMissText.transform.position = 
				new Vector3(transform.position.x, transform.position.y + 0.33f, transform.position.z);
			NearMissText.renderer.sortingLayerName = "GUI";
			NearMissText.transform.eulerAngles = new Vector3 (0, 0, Random.Range (-TextRotation, TextRotation));
			NearMissText.SetActive(true);
			TextExists = true;
			StartCoroutine (nearMiss ());
			m_near_missed = true;
		}
	}
	
	private IEnumerator nearMiss()
	{
		yield return new WaitForSeconds(0.75f);
		
		if (TextExists)
		{
			TextExists = false;
			NearMissText.SetActive(false);
		}
	}
	
	public void disable()
	{
		if (TextExists)
		{
			TextExists = false;
			if(NearMissText != null)
			{
				NearMissText.SetActive(false);
			}
		}
	}
}
