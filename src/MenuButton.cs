/*
 * Base for menu buttons. It finds the GameManager on the main camera at Start and moves the button
 * down 0.07 on press and back up on release, so each bumpDown needs a matching bumpUp.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {
    protected GameManager Manager;
    public Vector3 OffScreen;
    public Vector3 OnScreen;
    public float Speed = 3;
    private Vector3 OnDestination;
    private Vector3 OffDestination;
    private static float m_bump_amount = 0.07f;

    protected void Start() {
        Manager = Camera.main.GetComponent<GameManager>();
    }

    protected void bumpDown() {
        this.transform.position -= new Vector3(0, m_bump_amount);
    }

    protected void bumpUp() {
        this.transform.position += new Vector3(0, m_bump_amount);
    }
}
