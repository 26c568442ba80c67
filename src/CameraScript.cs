/*
 * Follows the player upward during play: once the player rises above 30% of the view height, the
 * camera smooth-damps toward a point 3 units above them. It exposes Moving and the damping
 * velocity Vel for other scripts to read.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{

    private GameManager Manager;
    public Vector3 Vel;
    private PlayerController Player;
    public bool Moving;
    public float SmoothTime = 5;
    
	void Start () 
    {
        Manager = GetComponent<GameManager>();
        Player = Manager.m_player.GetComponent<PlayerController>();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (Camera.main.WorldToViewportPoint(Player.transform.position).y > 0.3f && Manager.m_state == GameState.PLAYING)
        {
            Moving = true;
            Vector3 target = new Vector3(0, Player.transform.position.y+3, -10);
            // SmoothDamp updates Vel through ref each frame; target x stays at 0 and z at -10.
            transform.position = Vector3.SmoothDamp(transform.position, target, ref Vel, SmoothTime);
        }
        else
        {
            Moving = false;
        }
	}
}
