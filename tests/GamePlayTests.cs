/*
 * Plays the game through its real scenes in xUnit facts, using the helpers imported statically
 * from GameHost. Each fact reaches a known screen with ToMenu or Play, adds hooks and bombs with
 * Hook and Place, acts with TapAt and Grapple, advances time with EngineHost.Step and Run, and
 * then checks the state held on Game and Player. Game, Player, the camera, PlayerPrefs and the
 * social platform carry over between facts, so every fact begins with Play or ToMenu, and the
 * high-score and rate-prompt checks compare against what earlier runs saved.
 */
using System.Linq;
using NordeVex.Encryption;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;
using static GameHost;

/// <summary>The game, played in the example's scenes after the offline start-up.</summary>
public class GamePlayTests
{
	/// <summary>
	/// Counts objects of a type; FindObjectsOfType returns only active ones, so pooled objects that
	/// were switched off are not counted.
	/// </summary>
	static int Active<T>() where T : Object { return Object.FindObjectsOfType<T>().Length; }

	[Fact]
	public void MainMenuComesUpWithLogoMusicCloudsAndTheSpawnHook()
	{
		ToMenu();
		Assert.Contains("GoogleAnalytics: screen \"Main Menu\"", StartLog);
		Assert.Null(Object.FindObjectOfType<LoadScreenLogo>());
		Assert.True(Camera.main.audio.isPlaying);
		Assert.True(Active<CloudScript>() > 0);
		HookScript spawn_hook = Object.FindObjectsOfType<PointHookScript>().Single();
		// Viewport y runs from 0 at the bottom to 1 at the top, so 1.2 places the spawn hook just
		// above the screen on the menu; the 2 compares to two decimal places.
		Assert.Equal(1.2f, Camera.main.WorldToViewportPoint(spawn_hook.transform.position).y, 2);
	}

	[Fact]
	public void PlayStartsARunWithTheSpawnHookSlidingDownAndTheTutorialShown()
	{
		Play();
		// A new run starts at score 0 and combo 1.
		Assert.Equal(GameState.PLAYING, Game.m_state);
		Assert.Equal(0, Game.GetScore());
		Assert.Equal(1, Game.GetCombo());
		EngineHost.Run(1.5f);
		// The lowest point hook is the spawn hook; after 1.5 s it must have slid down into the top
		// band of the view, 0.88 to 0.95.
		HookScript spawn_hook = Object.FindObjectsOfType<PointHookScript>().OrderBy(h => h.transform.position.y).First();
		Assert.InRange(Camera.main.WorldToViewportPoint(spawn_hook.transform.position).y, 0.88f, 0.95f);
		Assert.True(Game.m_tutorial.renderer.enabled);
		Grapple(spawn_hook);
		EngineHost.Run(0.5f);
		Assert.False(Game.m_tutorial.renderer.enabled);
	}

	[Fact]
	public void TapNearAHookGrapplesItAndReachingItScoresTimesTheComboAndLetsThePlayerFly()
	{
		Play();
		// Two increments raise the combo from 1 to 3.
		Game.IncrementCombo();
		Game.IncrementCombo();
		HookScript hook = Hook<PointHookScript>(HookType.POINT, 0.5f, 2f);
		// A tap 0.2 units to the right of the hook still picks it.
		TapAt(hook.transform.position + new Vector3(0.2f, 0, 0));
		Assert.Equal(PlayerController.PlayerState.GRAPPLING, Player.m_state);
		Assert.True(Player.isDestination(hook));
		// The arm, rope and hook end show only after a step.
		EngineHost.Step();
		Assert.True(Player.m_arm_renderer.enabled);
		Assert.True(Player.GetComponentInChildren<LineRenderer>().enabled);
		GameObject hook_end = GameObject.FindGameObjectWithTag("HookEnd");
		Assert.True(hook_end.renderer.enabled);
		Assert.True(Vector3.Distance(hook.getDestinationPoint().position, hook_end.transform.position) < 0.01f);
		Grapple(hook);
		// Reaching the hook scores one point times combo 3.
		Assert.Equal(3, Game.GetScore());
		Assert.Equal(PlayerController.PlayerState.FALLING, Player.m_state);
		Assert.False(Player.rigidbody2D.isKinematic);
		Assert.True(Player.rigidbody2D.velocity.y > 0);
		// A reached hook cannot be grappled again.
		Assert.False(hook.canBeAttachedTo());
	}

	[Fact]
	public void TheClosestHookWithinTouchDistanceWinsAndOneOutOfRangeIsIgnored()
	{
		Play();
		HookScript near = Hook<PointHookScript>(HookType.POINT, 0, 2), nearer = Hook<PointHookScript>(HookType.POINT, 0.5f, 2);
		// 30 pixels is about 0.23 units. Tapping that far left of the nearer hook at x 0.5 puts
		// the tap near x 0.27, which is 0.23 from nearer and 0.27 from near, so the closest hook
		// wins even though both lie close.
		float pixels = 128; // a world unit is 128 pixels at 1280 high and a view 10 units high
		TapAt(nearer.transform.position + new Vector3(-30 / pixels, 0, 0));
		Assert.True(Player.isDestination(nearer));
		ToMenu();
		Play();
		HookScript far = Hook<PointHookScript>(HookType.POINT, -1, 2);
		// 60 pixels, about 0.47 units, is out of touch range, so the player keeps waiting; touch
		// range therefore lies between 30 and 60 pixels.
		TapAt(far.transform.position + new Vector3(60 / pixels, 0, 0));
		Assert.Equal(PlayerController.PlayerState.WAITING, Player.m_state);
	}

	[Fact]
	public void ComboHookChargesThenRaisesTheComboWithAPopUp()
	{
		Play();
		HookScript hook = Hook<ComboHookScript>(HookType.COMBO, 0, 1.5f);
		Grapple(hook);
		Assert.Equal(1, Game.GetCombo());
		// On grapple the combo hook only starts charging, shown by its Ready flag, and the combo
		// stays at 1 until the charge ends.
		Assert.True(hook.GetComponent<Animator>().GetBool("Ready"));
		EngineHost.Run(1.05f);
		Assert.Equal(2, Game.GetCombo());
		// About a second later the combo reaches 2 and one pop-up appears, which is gone within
		// the next 0.8 s.
		Assert.Equal(1, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Combo Text(Clone)"));
		EngineHost.Run(0.8f);
		Assert.Equal(0, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Combo Text(Clone)"));
	}

	[Fact]
	public void JetpackHookLowersGravityForItsTime()
	{
		Play();
		JetpackHookScript hook = Hook<JetpackHookScript>(HookType.JETPACK, 0, 1.5f);
		// The jetpack time is cut to 0.8 s so that the 1 s run below outlasts it.
		hook.m_jetpack_time = 0.8f;
		Grapple(hook);
		// While the jetpack lasts, gravity is halved from 1 to 0.5 and the jetpack sprite shows;
		// once it ends, both return to normal.
		Assert.Equal(0.5f, Player.rigidbody2D.gravityScale);
		Assert.True(Player.m_jetpack_renderer.gameObject.activeSelf);
		EngineHost.Run(1f);
		Assert.Equal(GameState.PLAYING, Game.m_state);
		Assert.Equal(1f, Player.rigidbody2D.gravityScale);
		Assert.False(Player.m_jetpack_renderer.gameObject.activeSelf);
	}

	[Fact]
	public void MissileHookLaunchesMissilesThatDetonateTheLiveBombs()
	{
		Play();
		// Every other bomb is switched off so the placed one is the only target a missile can
		// pick.
		foreach (SpikeScript other in Object.FindObjectsOfType<SpikeScript>()) other.gameObject.SetActive(false);
		SpikeScript bomb = Place<SpikeScript>(Game.m_spawn_script.m_bomb_pool, 2, 4);
		HookScript hook = Hook<MissileHookScript>(HookType.MISSILE, 0, 1.5f);
		Grapple(hook);
		EngineHost.Run(0.6f);
		Assert.True(bomb.m_tracked_by_missile);
		Assert.Equal(bomb, Object.FindObjectOfType<MissileScript>().m_target);
		// Allows up to 300 steps for the missile to reach the bomb; a disabled collider marks the
		// detonation, and the bomb object turns off within 1.5 s after.
		for (int i = 0; i < 300 && bomb.collider2D.enabled; i++) EngineHost.Step();
		Assert.False(bomb.collider2D.enabled);
		EngineHost.Run(1.5f);
		Assert.False(bomb.gameObject.activeSelf);
	}

	[Fact]
	public void PullingHookPullsThePlayerUpAndScoresAPointEveryQuarterSecond()
	{
		Play();
		HookScript hook = Hook<PullingHookScript>(HookType.PULLING, 0, 1.5f);
		float start = hook.transform.position.y;
		Grapple(hook, 0.5f);
		Assert.True(hook.GetComponent<SpringJoint2D>().enabled);
		int score = Game.GetScore();
		EngineHost.Run(1);
		// One point per quarter second gives 4 in a second, or 5 when the run catches one more
		// tick.
		Assert.InRange(Game.GetScore() - score, 4, 5);
		// The hook itself rises more than 2 units and drags the player above its starting height.
		Assert.True(hook.transform.position.y > start + 2);
		Assert.True(Player.transform.position.y > start);
		EngineHost.Run(1.5f);
		Assert.False(hook.GetComponent<SpringJoint2D>().enabled);
		Assert.Equal(PlayerController.PlayerState.FALLING, Player.m_state);
		// After the pull the spring is let go, the player falls, and its mass is 10.
		Assert.Equal(10, Player.rigidbody2D.mass);
	}

	[Fact]
	public void SecondChanceTakesOneBombHitAndOnlyLosesTheShield()
	{
		Play();
		Grapple(Hook<SecondChanceHookScript>(HookType.SECOND_CHANCE, 0, 1.5f));
		Assert.True(Player.m_second_chance_renderer.gameObject.activeSelf);
		SpikeScript bomb = Place<SpikeScript>(Game.m_spawn_script.m_bomb_pool, 0, 0);
		EngineHost.Step();
		// The shield takes the bomb's hit: the shield sprite goes, the bomb's collider is
		// disabled, and the run goes on with the player falling.
		Assert.False(Player.m_second_chance_renderer.gameObject.activeSelf);
		Assert.False(bomb.collider2D.enabled);
		Assert.Equal(GameState.PLAYING, Game.m_state);
		Assert.Equal(PlayerController.PlayerState.FALLING, Player.m_state);
		// Without the shield a bomb kills, also mid-grapple.
		TapAt(Hook<PointHookScript>(HookType.POINT, 0, 3).transform.position);
		Assert.Equal(PlayerController.PlayerState.GRAPPLING, Player.m_state);
		Place<SpikeScript>(Game.m_spawn_script.m_bomb_pool, 0, 0);
		EngineHost.Step();
		// Grappling gives no protection: without the shield the second bomb ends the run with the
		// player dying.
		Assert.Equal(GameState.PLAYER_DIED, Game.m_state);
		Assert.Equal(PlayerController.PlayerState.DYING, Player.m_state);
	}

	[Fact]
	public void ANearMissRaisesTheComboOncePerBombWithAPopUp()
	{
		Play();
		// The bomb sits 0.7 units to the side of the path up to the hook above it, so the climb
		// passes it closely without a hit.
		SpikeScript bomb = Place<SpikeScript>(Game.m_spawn_script.m_bomb_pool, 0.7f, 1.5f);
		Grapple(Hook<PointHookScript>(HookType.POINT, 0, 3.2f));
		Assert.Equal(GameState.PLAYING, Game.m_state);
		Assert.Equal(2, Game.GetCombo());
		Assert.True(bomb.GetComponent<Animator>().GetBool("NM"));
		Assert.Equal(1, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Near Miss Text(Clone)"));
		// Kinematic so physics does not move the player while it is placed beside the bomb again
		// and then moved away; the combo staying at 2 shows each bomb counts only once.
		Player.rigidbody2D.isKinematic = true;
		Player.transform.position = bomb.transform.position + new Vector3(-0.7f, 0, 0);
		EngineHost.Step();
		Player.transform.position += new Vector3(0, 3, 0);
		EngineHost.Step();
		Assert.Equal(2, Game.GetCombo());
	}

	[Fact]
	public void TapsAloneClimbAsSpawningKeepsHooksAndBombsComingTheCameraFollowsAndThePlayerSpeedsUp()
	{
		Play();
		System.Reflection.FieldInfo speed = typeof(PlayerController).GetField("m_speed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		float start_speed = (float)speed.GetValue(Player), start_y = Camera.main.transform.position.y;
		Color first = Object.FindObjectOfType<BackgroundScript>().camera.backgroundColor;
		bool bombs = false;
		// As a user plays: whenever the player is not grappling, a tap on the lowest hook above it.
		for (int i = 0; i < 60 * 120 && Game.m_state == GameState.PLAYING && (Game.GetScore() < 10 || Camera.main.transform.position.y < start_y + 20); i++)
		{
			// The loop runs at most 7200 steps and stops on death or once the score reaches 10 and
			// the camera has risen 20 units; each step records whether any bomb was active.
			bombs |= Active<SpikeScript>() > 0;
			// The lowest attachable, visible hook above the player is the one a user would tap
			// next.
			HookScript next = Object.FindObjectsOfType<HookScript>().Where(h => h.canBeAttachedTo() && h.renderer.isVisible && h.transform.position.y > Player.transform.position.y)
				.OrderBy(h => h.transform.position.y).FirstOrDefault();
			if (Player.m_state != PlayerController.PlayerState.GRAPPLING && next != null) TapAt(next.transform.position);
			else EngineHost.Step();
		}
		Assert.True(Game.GetScore() >= 10, "score " + Game.GetScore());
		Assert.True(Camera.main.transform.position.y > start_y + 20, "camera at " + Camera.main.transform.position.y);
		Assert.True(bombs);
		float top = Camera.main.ViewportToWorldPoint(Vector3.one).y;
		// The highest hook lies within one spacing below the top of the view and at most the spawn
		// offset above it, with 0.2 of slack, so spawning keeps just ahead of the camera.
		Assert.InRange(Object.FindObjectsOfType<HookScript>().Max(h => h.transform.position.y), top - Game.m_spawn_script.m_spacing, top + Game.m_spawn_script.m_spawn_offset + 0.2f);
		// Over the whole climb the speed rose by exactly one increase.
		Assert.Equal(start_speed + Player.m_speed_increase, (float)speed.GetValue(Player));
		Assert.NotEqual(first, Object.FindObjectOfType<BackgroundScript>().camera.backgroundColor);
		ToMenu();
		Play();
		foreach (SpikeScript b in Object.FindObjectsOfType<SpikeScript>()) b.gameObject.SetActive(false);
		// After delayBombs(100), 30 steps that lift the camera 15 units in all bring no bomb.
		Game.m_spawn_script.delayBombs(100);
		for (int i = 0; i < 30; i++) { Camera.main.transform.position += new Vector3(0, 0.5f, 0); EngineHost.Step(); }
		Assert.Equal(0, Active<SpikeScript>());
	}

	[Fact]
	public void APooledObjectSpawnedAboveTheViewWaitsToBeSeenBeforeItGoesBackToThePool()
	{
		Play();
		GameObject go = new GameObject("Pooled");
		go.SetActive(false);
		go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
		go.AddComponent<PoolableObject>();
		// Viewport y 1.5 is half a screen above the top, and z 10 is the depth in front of the
		// camera.
		go.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1.5f, 10));
		go.SetActive(true);
		EngineHost.Run(0.5f);
		// Never seen yet, so it stays active even after half a second above the view.
		Assert.True(go.activeSelf);
		go.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10));
		EngineHost.Step();
		go.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, -0.5f, 10));
		EngineHost.Step();
		// Once it has been seen and then falls below the view, it goes back to the pool by
		// switching off.
		Assert.False(go.activeSelf);
		Object.Destroy(go);
	}

	[Fact]
	public void TheCameraFollowsAndTheSkyChangesWithHeightUpToStarsAndTheMoon()
	{
		Play();
		Color first = Object.FindObjectOfType<BackgroundScript>().camera.backgroundColor;
		// Kinematic so the player climbs only by the 0.6 unit moves made each step.
		Player.rigidbody2D.isKinematic = true;
		// Up to 2400 steps, stopping as soon as a moon exists.
		for (int i = 0; i < 60 * 40 && Active<MoonScript>() == 0; i++)
		{
			Player.transform.position += new Vector3(0, 0.6f, 0);
			EngineHost.Step();
		}
		Assert.True(Camera.main.transform.position.y > 100);
		Assert.NotEqual(first, Object.FindObjectOfType<BackgroundScript>().camera.backgroundColor);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Stars(Clone)");
		// Keeps climbing until the local social platform holds progress for the moon achievement,
		// or 600 steps pass.
		for (int i = 0; i < 60 * 10 && !((Local)Social.Active).Progress.ContainsKey("MOON_ACHIEVEMENT_ID"); i++) { Player.transform.position += new Vector3(0, 0.6f, 0); EngineHost.Step(); }
		Assert.True(((Local)Social.Active).Progress.ContainsKey("MOON_ACHIEVEMENT_ID"));
	}

	[Fact]
	public void FallingOffScreenEndsTheRunReportsTheScoreAndSavesOnlyABeatenBest()
	{
		Play();
		Grapple(Hook<PointHookScript>(HookType.POINT, 0, 1.5f));
		int best = Game.m_highscore, score = Game.GetScore();
		// With no further hook the player falls off the screen; allows up to 600 steps for the
		// death.
		for (int i = 0; i < 600 && Game.m_state == GameState.PLAYING; i++) EngineHost.Step();
		Assert.Equal(GameState.PLAYER_DIED, Game.m_state);
		// Game over comes within 2.1 s of the death, and one more step lets the score be reported.
		EngineHost.Run(2.1f);
		Assert.Equal(GameState.GAME_OVER, Game.m_state);
		EngineHost.Step();
		Assert.True(((Local)Social.Active).Scores["YOUR_SCORE_LEADERBOARD_ID"] >= score);
		// The best becomes the larger of the old best and this run's score, and the saved value
		// matches it.
		Assert.Equal(System.Math.Max(best, score), (int)Game.m_highscore);
		Assert.Equal(System.Math.Max(best, score), Encryption.ReadEncrypted(GameManager.HIGH_SCORE_KEY, 0));
		int saved = Game.m_highscore;
		Play();
		ToMenu();
		// Starting a run and leaving it with score 0 leaves the saved best as it was.
		Assert.Equal(saved, Encryption.ReadEncrypted(GameManager.HIGH_SCORE_KEY, 0));
	}

	[Fact]
	public void ANewBestFlashesTheScoreAndSetsOffFireworks()
	{
		Play();
		// One grappled hook ends a run with a score, so the next run has a best to beat.
		Grapple(Hook<PointHookScript>(HookType.POINT, 0, 1.5f));
		ToMenu();
		Play();
		// Adding highscore plus one points puts the score one past the best.
		for (int i = 0; i <= Game.m_highscore; i++) Game.IncrementScore();
		Assert.True(Game.m_score_text.m_is_flashing);
		Assert.True(Active<FireworkController>() >= 5);
		ToMenu();
		// Going back to the menu stops the flashing.
		Assert.False(Game.m_score_text.m_is_flashing);
	}

	[Fact]
	public void ScoreAndComboShowAsDigits()
	{
		Play();
		TextNumber combo = Object.FindObjectOfType<ComboTrackerScript>().GetComponent<TextNumber>();
		// At combo 1 the combo digits are hidden.
		Assert.DoesNotContain(combo.GetComponentsInChildren<Renderer>(), r => r.enabled);
		for (int i = 0; i < 12; i++) Game.IncrementScore();
		Game.IncrementCombo();
		EngineHost.Step();
		// Score 12 is drawn as two digit sprites, and combo 2 makes the combo digits show.
		Assert.Equal(2, Game.m_score_text.GetComponentsInChildren<SpriteRenderer>().Length);
		Assert.All(combo.GetComponentsInChildren<Renderer>(), r => Assert.True(r.enabled));
		ToMenu();
		// On the menu the score is back to a single digit and the combo is hidden again.
		Assert.Single(Game.m_score_text.GetComponentsInChildren<SpriteRenderer>());
		Assert.DoesNotContain(combo.GetComponentsInChildren<Renderer>(), r => r.enabled);
	}

	[Fact]
	public void LeaderboardAndAchievementButtonsSignInWhenNeededAndShowWhatWasReported()
	{
		ToMenu();
		Social.Reset();
		Social.ReportScore(42, "YOUR_SCORE_LEADERBOARD_ID", ok => { });
		// Social.Reset runs before 42 is reported; pressing the buttons then signs in and shows
		// what was reported.
		string log = Log(() => { Press<LeaderboardButton>(); Press<AchievementButton>(); });
		GooglePlayGames.PlayGamesPlatform.Activate().localUser.Authenticate(ok => { });
		Assert.Contains("signed in", log);
		Assert.Contains("42", log);
		// "chievement" matches the word whether it begins with an upper or lower case letter.
		Assert.Contains("chievement", log);
	}

	[Fact]
	public void SoundButtonTogglesAndKeepsTheChoice()
	{
		ToMenu();
		Press<SoundButton>();
		Assert.Equal(0, AudioListener.volume);
		// Each default is the opposite of the expected value, so the check passes only if the
		// choice was written to PlayerPrefs.
		Assert.Equal(0, PlayerPrefs.GetFloat(GameManager.SOUND_KEY, 1));
		Press<SoundButton>();
		Assert.Equal(1, AudioListener.volume);
		Assert.Equal(1, PlayerPrefs.GetFloat(GameManager.SOUND_KEY, 0));
	}

	[Fact]
	public void ShareButtonCapturesTheScreenAndOpensTheShareSheetWithTheScore()
	{
		Play();
		for (int i = 0; i < 5; i++) Game.IncrementScore();
		ToMenu();
		string log = Log(() => Press<FacebookButton>());
		// The screen capture is written to the data path as GrapplingGarry.png.
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(DataPath, "GrapplingGarry.png")));
		Assert.Contains("I just scored 5 points!", log);
		Assert.Contains("createChooser", log);
		// The share goes through a chooser that is then started as an activity.
		Assert.Contains("startActivity", log);
	}

	[Fact]
	public void RatePromptComesEveryFifthMenuAndATapOpensTheStoreListing()
	{
		ToMenu();
		int shown = 0;
		// Tries at most five play-and-menu cycles until the rate button's collider turns on.
		for (int i = 0; i < 5 && !Game.m_rate.collider2D.enabled; i++) { Play(); ToMenu(); shown++; }
		Assert.True(Game.m_rate.collider2D.enabled);
		// The prompt shows when the visit count is a multiple of five.
		Assert.Equal(0, PlayerPrefs.GetInt("RateVisits") % 5);
		string log = Log(() => TapAt(Game.m_rate.transform.position));
		Assert.Contains("Application.OpenURL: market://", log);
		// Tapping opens the store listing and hides the prompt.
		Assert.False(Game.m_rate.collider2D.enabled);
		// Five more cycles never bring the prompt back after it was tapped.
		for (int i = 0; i < 5; i++) { Play(); ToMenu(); Assert.False(Game.m_rate.collider2D.enabled); }
	}
}
