/*
 * Toggles the global audio volume between 1 and 0 and saves the choice in PlayerPrefs under
 * GameManager.SOUND_KEY. Awake restores the saved choice, on by default, with the matching sprite.
 * Presses are ignored while playing.
 */
using UnityEngine;

public class SoundButton : MenuButton {
    public Sprite OnSpriteUp;
    public Sprite OnSpriteDown;
    public Sprite OffSpriteUp;
    public Sprite OffSpriteDown;
    private SpriteRenderer Renderer;

    // Use this for initialization
    private void Awake()
    {
        Renderer = renderer as SpriteRenderer;
        float sound = PlayerPrefs.GetFloat(GameManager.SOUND_KEY, 1);
        // A missing key counts as sound on; GetFloat's default of 1 gives the same result.
        if (sound == 1 || !PlayerPrefs.HasKey(GameManager.SOUND_KEY)) {
            Renderer.sprite = OnSpriteUp;
            AudioListener.volume = 1;
        } else {
            Renderer.sprite = OffSpriteUp;
            AudioListener.volume = 0;
        }
    }

    private void OnMouseDown() {
        if (Manager.m_state != GameState.PLAYING) {
            // The pressed sprite matches the current setting, on or off.
            if (AudioListener.volume == 1) {
                Renderer.sprite = OnSpriteDown;
            } else {
                Renderer.sprite = OffSpriteDown;
            }
            bumpDown();
        }
    }

    private void OnMouseUp() {
        if (Manager.m_state != GameState.PLAYING) {
            // Volume is only ever set to exactly 1 or 0 here, so the exact comparison picks the
            // branch.
            if (AudioListener.volume == 1) {
                AudioListener.volume = 0;
                PlayerPrefs.SetFloat(GameManager.SOUND_KEY, 0);
                Renderer.sprite = OffSpriteUp;
            } else {
                AudioListener.volume = 1;
                PlayerPrefs.SetFloat(GameManager.SOUND_KEY, 1);
                Renderer.sprite = OnSpriteUp;
            }
            bumpUp();
        }
    }
}
