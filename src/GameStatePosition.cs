/*
 * Slides an object's local position between three preset spots, chosen by the state of the
 * GameManager on the main camera. Start snaps the object to the spot for m_starting_state. Each
 * Update picks a target from the manager's current state and eases toward it. Subclasses can
 * override both Start and Update.
 */
using UnityEngine;

public class GameStatePosition : MonoBehaviour {
    protected GameManager m_manager;
    protected Camera m_camera;
    public Vector3 m_running_pos;
    public Vector3 m_start_screen_pos;
    public Vector3 m_end_screen_pos;
    public GameState m_starting_state;
    public Vector3 m_next = Vector3.zero;
    public Vector3 m_vel = Vector3.zero;
    public float m_smooth_time = 1f;

    protected virtual void Start() {
        // Start needs the main camera to carry a GameManager; Update reads its m_state every
        // frame.
        m_manager = Camera.main.GetComponent<GameManager>();
        m_camera = transform.root.camera;
        switch (m_starting_state)
        {
            // PLAYER_DIED leaves the object where it is at start.
            case GameState.PLAYER_DIED:
                break;
            case GameState.MAIN_MENU:
                setPosition(m_start_screen_pos);
                break;
            case GameState.GAME_OVER:
                setPosition(m_end_screen_pos);
                break;
            case GameState.PLAYING:
                setPosition(m_running_pos);
                break;
        }
    }

    protected virtual void Update()
    {   
        switch (m_manager.m_state)
        {
            // PLAYER_DIED keeps the previous m_next, so the object keeps easing toward the spot it
            // was already heading for.
            case GameState.PLAYER_DIED:
                break;
            case GameState.MAIN_MENU:
                m_next = m_start_screen_pos;
                break;
            case GameState.GAME_OVER:
                m_next = m_end_screen_pos;
                break;
            case GameState.PLAYING:
                m_next = m_running_pos;
                break;
        }

        // m_vel carries SmoothDamp's velocity from frame to frame and must persist between calls.
        // m_smooth_time roughly sets how long the object takes to reach the target.
        transform.localPosition = Vector3.SmoothDamp(transform.localPosition, m_next, ref m_vel, m_smooth_time);
    }

    void setPosition(Vector3 pos)
    {
        transform.localPosition = pos;        
    }
}
