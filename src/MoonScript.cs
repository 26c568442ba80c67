/*
 * Once any camera has rendered the moon, it is destroyed when it sinks below viewport y -0.8 of
 * the Background Camera. It reports the moon achievement once per instance when visible and the
 * user is signed in.
 */
using UnityEngine;

public class MoonScript : MonoBehaviour {
	
	private const string achieve_moon = "MOON_ACHIEVEMENT_ID";

	private bool Achievement;
	public MoonScript ()
	{
	}
	
	private GameObject BGCamera;
	private bool Seen;

	// Use this for initialization
	private void Start () {
		BGCamera = GameObject.Find ("Background Camera");
	}
	
	// Update is called once per frame
	private void Update () {
		if (!Seen) 
		{
			if (renderer.isVisible)
			{
				Seen = true;
			}
		}

		if (Seen) 
		{
			if (BGCamera.camera.WorldToViewportPoint (transform.position).y < -0.8f)
			{
				Destroy (gameObject);
			}
		}

		if (renderer.isVisible && Social.localUser.authenticated && !Achievement) 
		{
			Social.ReportProgress (achieve_moon, 100.0f, (bool success) => {});
			Achievement = true;
		}
	}
}
