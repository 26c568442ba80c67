/*
 * On release it sets the game state to PLAYING, starting a run, and restores the up sprite and
 * position.
 */
using UnityEngine;

public class PlayButton : MenuButton {
    //change sprite on press
    public Sprite Up;
    public Sprite Down;

    void OnMouseDown() {
        this.GetComponent<SpriteRenderer>().sprite = Down;
        bumpDown();
    }

    void OnMouseUp() {
        Manager.m_state = GameState.PLAYING;
        this.GetComponent<SpriteRenderer>().sprite = Up;
        bumpUp();
    }
}
