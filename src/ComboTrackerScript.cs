/*
 * Shows the current combo from GameManager through a TextNumber on this object. Outside play and
 * the death state it resets the combo to 1 and hides every child renderer and the combo label.
 * During play it shows them again once the combo reaches 2.
 */
using UnityEngine;

public class ComboTrackerScript : MonoBehaviour
{
    private GameManager Manager;
    /// <summary>
    /// Cached value, so setValue runs only when the manager's combo changes.
    /// </summary>
    private int Combo = 1;
    private TextNumber Txt;
    /// <summary>
    /// Tracks visibility so hiding and showing each run once rather than every frame.
    /// </summary>
    private bool renderer_enabled = true;
    public SpriteRenderer ComboText;

    // Use this for initialization
    private void Start()
    {
        Manager = Camera.main.GetComponent<GameManager>();
        Txt = GetComponent<TextNumber>();
    }

    // Update is called once per frame
    private void Update()
    {
        // In the player-died state neither branch runs, so the display keeps its last value and
        // visibility.
        if (renderer_enabled && Manager.m_state != GameState.PLAYING && Manager.m_state != GameState.PLAYER_DIED)
        {
            Combo = 1;
            disableRenderers();
            renderer_enabled = false;
            ComboText.enabled = false;
        }

        else if (Manager.m_state == GameState.PLAYING)
        {
            if (Manager.m_state == GameState.PLAYING)
            {
                if (Combo != Manager.GetCombo())
                {
                    Combo = Manager.GetCombo();
                    Txt.setValue(Combo);
                }
            }

            // Display only reappears when the cached combo equals exactly 2.
            if (!renderer_enabled && Combo == 2 )
            {
                enableRenderers();
                renderer_enabled = true;
                ComboText.enabled = true;
            }
        }
    }

    private void enableRenderers()
    {
        setRenderers(true);
    }

    private void disableRenderers()
    {
        setRenderers(false);
    }

    /// <summary>
    /// GetComponentsInChildren includes this object's own renderers as well as the digits below it.
    /// </summary>
    private void setRenderers(bool active)
    {
        //get renderers from this game object
        //and all of the text number children
        foreach (Renderer r in GetComponentsInChildren<Renderer>()) 
        {
            r.enabled = active;
        }
    }
}
