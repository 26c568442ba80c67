using UnityEngine;
using UnityEngine.UI;
using NordeVex.Social;
using NordeVex.Encryption;

using NordeVex.Ads;

/// <summary>
/// Manages everything that can be done on the highest level of the game
/// </summary>
public class GameManager : MonoBehaviour {

	private const string CURRENCY_KEY = "Currency";
	public const string HIGH_SCORE_KEY = "HighScore";
	public const string HIGH_COMBO_KEY = "HighCombo";
	public const string SOUND_KEY = "sound";

	public TextNumber m_score_text;
	public TutorialController m_tutorial;
	public PlayerController m_player;
	public GameState m_state;

	private GameObject m_spawn_hook;
	private float m_spawn_hook_velocity;

	/// <summary>
	/// ProtectedInt takes the value twice, so a score of 0 is built as (0, 0) and a combo of 1 as
	/// (1, 1).
	/// </summary>
	private ProtectedInt m_score = new ProtectedInt (0, 0); //Current score of the player
	/// <summary>
	/// Starts at 1 because points are multiplied by the combo; a combo of 0 would make every hook
	/// worth nothing.
	/// </summary>
	private ProtectedInt m_combo = new ProtectedInt (1, 1); //The current combo of the player
	public ProtectedInt m_highscore = new ProtectedInt(0, 0); //Highest score the player has ever had
	public ProtectedInt m_highcombo = new ProtectedInt(1, 1); //Highest combo the player has ever had

	private bool m_player_moved = false; //Whether the player has moved from the starting position

	private BackgroundScript m_background_camera;

	//Used to check what is setup when the game state is changed
	private bool SetupFinished = false;
	private bool ScoreReset = false;

	public GameObject m_firework;

	//The pool used when spawning a near miss at the time the player performs a combo
	public ObjectPool m_nearmiss_pool;
	public ObjectPool m_missile_pool;
	public ObjectPool m_combo_pool;

	public static DockyardBannerAd m_banner;
	public static DockyardIterativeInterstitial m_interstitial;
	public RateManager m_rate;
	public GoogleAnalyticsV3 m_analytics;

	private bool m_new_high;

	public SpawnScript m_spawn_script;

	private static GameManager m_instance = null;
	public static GameManager Instance {
		get {
			return m_instance;
		}
	}

	/// <summary>
	/// Called before the first update.
	/// </summary>
	void Awake () {
		// Set in Awake so other scripts can use Instance from their Start or Update, before this
		// object runs Update.
		m_instance = this;

		//Setup the sound volume
		AudioListener.volume = PlayerPrefs.GetFloat (SOUND_KEY, 1);

		//Start the menu music
		audio.volume = 0.4f;
		audio.Play ();

		//Setup the analytics, the background camera, and load/present the logo
		m_analytics = FindObjectOfType<GoogleAnalyticsV3> ();
		m_background_camera = FindObjectOfType<BackgroundScript> ();
		GameObject obj = FindObjectOfType<LoadScreenLogo> ().gameObject;
		obj.transform.position += Vector3.up * 3;
		obj.GetComponent<GameStatePosition> ().enabled = true;
		obj.GetComponent<LogoScript> ().enabled = true;

		//Load the scores
		m_highscore = Encryption.ReadEncrypted<int> (HIGH_SCORE_KEY, 0);
		// A combo can never be below 1, so a missing saved value falls back to 1 and not 0.
		m_highcombo = Encryption.ReadEncrypted<int> (HIGH_COMBO_KEY, 1);
	}

	/// <summary>
	/// Setups the GameManager.
	/// </summary>
	void Setup () {
		// Turns off every pooled object still left in the scene, so a new round never starts with
		// hooks, missiles or combos from the last one.
		foreach (PoolableObject po in FindObjectsOfType<PoolableObject>()) {
			po.gameObject.SetActive (false);
		}

		m_score_text.resetValue ();

		//Prepare the player for the main menu
		PlayerController pc = m_player.GetComponent<PlayerController> ();
		pc.setup ();
		// The player starts at y = 0.17, the same value Update checks to see whether the player
		// has left the start.
		m_player.transform.position = new Vector3 (0, 0.17f, 0);

		//Prepare the cameras for the main menu
		Camera.main.transform.position = new Vector3 (0, 3, -10);
		m_background_camera.transform.position = new Vector3 (-10, 3, -10);
		m_background_camera.GetComponent<BackgroundScript> ().SpawnCloudsOnCamera ();

		// The first hook spawns above the top of the view (viewport y = 1.2) and slides down once
		// play begins.
		setupSpawnHook ();
		SetupFinished = true;
		// Clearing ScoreReset lets the next switch to PLAYING set the score and combo back to
		// their start values.
		ScoreReset = false;
		m_player_moved = false;

		m_new_high = false;

		m_analytics.LogScreen ("Main Menu");

		if (m_rate.isRatePromptTime()) {
			m_rate.showRatePopup ();
		}
	}

	/// <summary>
	/// Sets up the spawn hook.
	/// </summary>
	protected void setupSpawnHook() {
		m_spawn_hook =  m_spawn_script.m_hook_pool.getObject ();
		// The z of 5 is the distance from the camera that ViewportToWorldPoint uses.
		m_spawn_hook.transform.position = Camera.main.ViewportToWorldPoint (new Vector3 (0.5f, 1.2f, 5));
		m_spawn_hook.transform.rotation = Quaternion.identity;
		m_spawn_hook.SetActive(true);
	}

	/// <summary>
	/// Increments the combo.
	/// </summary>
	public void	IncrementCombo() {
		++m_combo;

		// Checks for exactly 5, so the achievement is reported only once per run, when the combo
		// first reaches 5.
		if (m_combo == 5) {
			if (Social.localUser.authenticated) {
				Social.ReportProgress ("YOUR_COMBO_ACHIEVEMENT_ID", 100.0, success => {});
			}
		}
	}

	/// <summary>
	/// Gets the combo value.
	/// </summary>
	/// <returns>The combo value.</returns>
	public int GetCombo() {
		return m_combo;
	}

	/// <summary>
	/// Increments the score.
	/// </summary>
	/// <param name="amount">Amount.</param>
	public void IncrementScore (int amount = 1) {
		// Points scale with the combo: a hook worth 1 at combo 4 adds 4.
		m_score += amount * m_combo;
		m_score_text.setValue (m_score);

		//Print out fireworks when the player hits a new high score
		if (!m_new_high && m_highscore > 0 && m_score > m_highscore) {
			m_new_high = true;
			m_score_text.m_is_flashing = true;
			// Random.Range is evaluated again on every pass, so the number of fireworks varies and
			// is not a fixed 5 to 7.
			for (int i = 0; i < Random.Range(5, 8); ++i) {
				Instantiate(m_firework, m_player.transform.position + 
				            new Vector3(Random.Range(-0.5f, 0.5f),Random.Range(-0.5f, 0.5f), 0),
				            Quaternion.identity);
			}
		}
	}

	/// <summary>
	/// Gets the score value.
	/// </summary>
	/// <returns>The score value.</returns>
	public int GetScore() {
		return m_score;
	}

	/// <summary>
	/// Used to setup the game when it exits the pause state.
	/// </summary>
	void Update () {
		// Runs once each time the game leaves play, because Setup sets SetupFinished and only the
		// start of play clears it again.
		if (m_state != GameState.PLAYING && m_state != GameState.PLAYER_DIED && !SetupFinished) {
			// The interstitial counter does not go up when the game returns to the main menu.
			if(m_interstitial != null && m_state != GameState.MAIN_MENU) {
				m_interstitial.increaseCounter();
			}
			// Saves each best that the run just ended has beaten.
			if (m_score > m_highscore) {
				m_highscore = m_score;
				Encryption.WriteEncrypted (HIGH_SCORE_KEY, (int)m_score);
			}
			if (m_combo > m_highcombo) {
				m_highcombo = m_combo;
				Encryption.WriteEncrypted (HIGH_COMBO_KEY, (int)m_combo);
			}
			Setup ();
			if(m_banner != null) {
				m_banner.show();
			}

			if (Social.localUser.authenticated) {
				// The score and combo reported here are the ones from the run that just ended,
				// since they are only reset once play starts again.
				Social.ReportScore (m_score, "YOUR_SCORE_LEADERBOARD_ID", success => { });
				
				Social.ReportScore (m_combo, "YOUR_COMBO_LEADERBOARD_ID", success => { });
				
				if (m_score > 7352 && m_combo > 27)
					Social.ReportProgress ("YOUR_KNOWN_THEORY_ACHIEVEMENT_ID", 100.0, success => {});
			}
		}

		//Numerous things happen here when moving from the menu
		if (m_state == GameState.PLAYING) {
			if (!m_player_moved) {
				// Slides the spawn hook down to 90% of the view height, easing over about 0.5
				// seconds.
				Vector3 temp = new Vector3(m_spawn_hook.transform.position.x, Mathf.SmoothDamp(m_spawn_hook.transform.position.y, Camera.main.ViewportToWorldPoint(new Vector3(0, 0.9f, 0)).y, ref m_spawn_hook_velocity, 0.5f));
				m_spawn_hook.transform.position = temp;

				// This is an exact float comparison with the start height set in Setup, so any
				// movement at all counts as the player having moved.
				if (m_player.transform.position.y != 0.17f) {
					m_player_moved = true;
				}

				temp.x = m_tutorial.transform.position.x;
				m_tutorial.transform.position = temp;
				m_tutorial.startPlay ();
			} else {
				m_tutorial.reversePlay();
			}

			//Setup the game when the player finally starts playing
			if (!ScoreReset) {
				// Reset here rather than in Setup, so the leaderboard report after a run still
				// sees the final values.
				m_score = 0;
				m_combo = 1;
				SetupFinished = false;
				ScoreReset = true;
				m_analytics.LogScreen ("Playing");
			}
		}
	}

	void OnDestroy(){
		m_analytics.StopSession();
	}
}
