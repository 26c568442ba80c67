/*
 * Builds the loading and game scenes in code and registers each builder with EngineHost under its
 * scene name. Small helpers create objects, blank sprites, pools and state-driven slides, and Set
 * writes private serialized fields by reflection. The loading scene holds the camera, analytics,
 * the logo, a screen-space promo and the LoadSceneManager, which is given the game scene's name as
 * the next level. The game scene first makes prefabs through EngineHost.Prefab, then fills pools
 * with them. It then builds the camera that carries GameManager and the menu, the background, the
 * player and the spawner, and wires them all into GameManager.
 */
using System.Reflection;
using NordeVex.Social;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading and game scenes as the editor would have saved them, built in code with blank
/// placeholder sprites: objects, components, serialized values, tags, pools and prefabs.
/// </summary>
public static class Scenes
{
	public const string LOADING = "Loading";
	public const string GAME = "Game";

	public static void Register()
	{
		// These names are the ones Program passes to LoadScene and the ones LoadSceneManager is
		// given as its next level.
		EngineHost.RegisterScene(LOADING, BuildLoading);
		EngineHost.RegisterScene(GAME, BuildGame);
	}

	#region Helpers
	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		// SetParent with false keeps local values, so the localPosition below is relative to the
		// parent when there is one.
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>A blank placeholder sprite of w x h pixels (100 pixels a unit).</summary>
	static Sprite Blank(int w, int h)
	{
		// The pivot is the centre, and at 100 pixels a unit a 160 by 80 sprite spans 1.6 by 0.8
		// units, the size given to button colliders.
		return Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
	}

	static Sprite[] Blanks(int count, int w, int h)
	{
		Sprite[] sprites = new Sprite[count];
		// Each entry gets its own texture, so no two sprites in the array share one.
		for (int i = 0; i < count; i++) sprites[i] = Blank(w, h);
		return sprites;
	}

	static SpriteRenderer Draw(GameObject go, int w, int h)
	{
		SpriteRenderer r = go.AddComponent<SpriteRenderer>();
		r.sprite = Blank(w, h);
		return r;
	}

	/// <summary>Sets a private [SerializeField] field, as the editor's saved scene does.</summary>
	static void Set(object target, string field, object value)
	{
		// Private fields of a base class are not found through a derived type, so the search walks
		// up the chain one declared type at a time.
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		// A misspelt or renamed field stops the build instead of leaving a value unset.
		throw new System.MissingFieldException(target.GetType().Name, field);
	}

	static ParticleSystem Particles(GameObject go, float duration, bool loop = false)
	{
		ParticleSystem p = go.AddComponent<ParticleSystem>();
		p.duration = duration;
		p.loop = loop;
		go.AddComponent<Renderer>();
		return p;
	}

	static ObjectPool Pool(string name, GameObject prefab, int amount)
	{
		ObjectPool pool = Obj(name).AddComponent<ObjectPool>();
		pool.m_object = prefab;
		pool.m_pool_amount = amount;
		return pool;
	}

	/// <summary>
	/// The three positions match the menu, playing and game-over states, and every slide starts
	/// from the menu.
	/// </summary>
	static GameStatePosition Slide(GameObject go, Vector3 menu, Vector3 play, Vector3 game_over, float time = 0.4f)
	{
		GameStatePosition p = go.AddComponent<GameStatePosition>();
		p.m_start_screen_pos = menu;
		p.m_running_pos = play;
		p.m_end_screen_pos = game_over;
		p.m_starting_state = GameState.MAIN_MENU;
		p.m_smooth_time = time;
		return p;
	}
	#endregion

	#region Loading scene
	static void BuildLoading()
	{
		GameObject cam = Obj("Main Camera", null, 0, 0, -10);
		// The tag is what lets Camera.main find this camera.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();

		GoogleAnalyticsV3 analytics = Obj("GAv3").AddComponent<GoogleAnalyticsV3>();

		// The logo survives into the game scene, where GameManager turns on its slide and its exit.
		GameObject logo = Obj("Logo", null, 0, 1.5f, 0);
		LoadScreenLogo load_logo = logo.AddComponent<LoadScreenLogo>();
		load_logo.m_sprites = Blanks(2, 400, 200);
		Set(load_logo, "m_renderer", logo.AddComponent<SpriteRenderer>());
		GameStatePosition logo_slide = logo.AddComponent<GameStatePosition>();
		// All three state positions are y 14, so once its slide runs the logo heads to the same
		// point in every state.
		logo_slide.m_start_screen_pos = logo_slide.m_end_screen_pos = logo_slide.m_running_pos = new Vector3(0, 14, 0);
		logo_slide.m_smooth_time = 0.5f;
		logo_slide.enabled = false;
		logo.AddComponent<LogoScript>().enabled = false;

		// The cross-app promo lives on a screen-space canvas: its positions are screen pixels.
		GameObject bg = Obj("Promo Background", null, Screen.width / 2, Screen.height / 2, 0);
		bg.AddComponent<Image>();
		GameObject promo = Obj("Cross App Promo", null, Screen.width / 2, Screen.height / 2, 0);
		promo.AddComponent<Image>();
		promo.AddComponent<RectTransform>();
		// The promo and close colliders start disabled.
		promo.AddComponent<BoxCollider2D>().enabled = false;
		// The close button is offset from the promo's centre by 0.4 of the screen in each axis, so
		// on 1080 by 1920 it sits at (972, 1728).
		GameObject close = Obj("Close", promo.transform, Screen.width * 0.4f, Screen.height * 0.4f, 0);
		close.AddComponent<Image>().sprite = Blank(64, 64);
		close.AddComponent<RectTransform>();
		close.AddComponent<BoxCollider2D>().enabled = false;
		CrossAppPromo cross_app = promo.AddComponent<CrossAppPromo>();
		cross_app.m_close_button = close.transform;
		cross_app.m_background = bg.transform;
		cross_app.m_camera = cam.GetComponent<Camera>();

		LoadSceneManager manager = Obj("Load Scene Manager").AddComponent<LoadSceneManager>();
		manager.m_cross_app_promo = cross_app;
		manager.m_google_analytics = analytics;
		// The field is private, so it is set by reflection; it names the scene loaded after this
		// one.
		Set(manager, "m_next_level", GAME);
		manager.m_load_images = new SpriteRenderer[4];
		// x runs -0.75, -0.25, 0.25, 0.75, so the four dots are centred on 0 and half a unit
		// apart.
		for (int i = 0; i < 4; i++) manager.m_load_images[i] = Draw(Obj("Loading Dot " + i, null, -0.75f + i * 0.5f, -2, 0), 20, 20);
		GameObject clouds = Obj("Loading Clouds");
		// The six cloud slots start inactive; the manager gets three cloud sprites to choose from.
		for (int i = 0; i < 6; i++) Obj("Cloud " + i, clouds.transform).AddComponent<SpriteRenderer>().gameObject.SetActive(false);
		manager.m_cloud_parent = clouds.transform;
		manager.m_clouds = Blanks(3, 200, 100);
	}
	#endregion

	#region Game scene
	/// <summary>
	/// Builds every hook kind the same way: a kinematic body, a 0.3 radius trigger area, a Hook
	/// child just below the centre and a burst particle child. The optional callback runs after the
	/// script is added, so it can set that kind's fields and add parts.
	/// </summary>
	static GameObject HookPrefab<T>(string name, HookType type, System.Action<GameObject, T> extra = null) where T : HookScript
	{
		return EngineHost.Prefab(() =>
		{
			GameObject go = Obj(name);
			Draw(go, 50, 50);
			go.AddComponent<Rigidbody2D>().isKinematic = true;
			go.AddComponent<CircleCollider2D>().radius = 0.3f;
			go.AddComponent<Animator>();
			go.AddComponent<AudioSource>();
			GameObject hook = Obj("Hook", go.transform, 0, -0.15f);
			Particles(Obj("Burst", go.transform), 0.5f);
			T script = go.AddComponent<T>();
			script.m_hook_type = type;
			script.Hook = hook;
			if (extra != null) extra(go, script);
			return go;
		});
	}

	static GameObject SpritePrefab(string name, int w, int h)
	{
		return EngineHost.Prefab(() => { GameObject go = Obj(name); Draw(go, w, h); return go; });
	}

	static T Button<T>(Transform cam, string name, float x, float y, float hidden_y) where T : MenuButton
	{
		GameObject go = Obj(name, cam, x, y, 10);
		Draw(go, 160, 80);
		go.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 0.8f);
		Slide(go, new Vector3(x, y, 10), new Vector3(x, hidden_y, 10), new Vector3(x, y, 10));
		return go.AddComponent<T>();
	}

	static TextNumber Number(Transform parent, string name, float x, float y)
	{
		GameObject go = Obj(name, parent, x, y, 10);
		Draw(Obj("Digit", go.transform), 40, 60);
		TextNumber number = go.AddComponent<TextNumber>();
		number.m_digits = Blanks(10, 40, 60);
		return number;
	}

	static void BuildGame()
	{
		// Prefabs
		GameObject point = HookPrefab<PointHookScript>("Point Hook", HookType.POINT);
		GameObject combo = HookPrefab<ComboHookScript>("Combo Hook", HookType.COMBO,
			(go, s) => go.GetComponent<Animator>().AddClipEvent("Ready", 1.0f, "increaseCombo"));
		GameObject jetpack = HookPrefab<JetpackHookScript>("Jetpack Hook", HookType.JETPACK, (go, s) => s.m_jetpack_time = 3);
		GameObject missile_hook = HookPrefab<MissileHookScript>("Missile Hook", HookType.MISSILE, (go, s) =>
		{
			go.GetComponent<Animator>().AddClipEvent("Ready", 0.5f, "launchMissiles");
			s.m_deploy_points = new Transform[3];
			for (int i = 0; i < 3; i++)
			{
				// The deploy points sit at x -0.3, 0 and 0.3, each turned -90 degrees about z.
				s.m_deploy_points[i] = Obj("Deploy " + i, go.transform, -0.3f + i * 0.3f, 0.2f).transform;
				s.m_deploy_points[i].localEulerAngles = new Vector3(0, 0, -90);
			}
		});
		GameObject pulling = HookPrefab<PullingHookScript>("Pulling Hook", HookType.PULLING, (go, s) =>
		{
			SpringJoint2D joint = go.AddComponent<SpringJoint2D>();
			joint.distance = 0.6f;
			// The spring joint is added disabled with a 0.6 distance.
			joint.enabled = false;
			s.m_pulling_time = 2;
			s.m_pulling_speed = new Vector2(3, 6);
			s.m_jet_sound = new AudioClip();
			s.m_point_sound = new AudioClip();
		});
		GameObject second_chance = HookPrefab<SecondChanceHookScript>("Second Chance Hook", HookType.SECOND_CHANCE);

		GameObject bomb = EngineHost.Prefab(() =>
		{
			GameObject go = Obj("Bomb");
			// The bomb is tagged "Spikes".
			go.tag = "Spikes";
			Draw(go, 50, 50);
			go.AddComponent<CircleCollider2D>().radius = 0.25f;
			go.AddComponent<Animator>();
			go.AddComponent<AudioSource>();
			Particles(Obj("Explosion", go.transform), 0.6f);
			GameObject near = Obj("Near Miss", go.transform);
			// The near-miss circle is far wider than the bomb's 0.25, so the player enters it
			// before touching the bomb itself.
			near.AddComponent<CircleCollider2D>().radius = 0.9f;
			near.AddComponent<AudioSource>();
			near.AddComponent<NearMissScript>();
			// SpikeScript is added last, so the animator, particles and near-miss child its Awake
			// looks up are already in place.
			go.AddComponent<SpikeScript>();
			return go;
		});
		GameObject missile = EngineHost.Prefab(() =>
		{
			GameObject go = Obj("Missile");
			Draw(go, 30, 12);
			// A gravity scale of zero means the missile moves only as its script drives it.
			go.AddComponent<Rigidbody2D>().gravityScale = 0;
			go.AddComponent<CircleCollider2D>().radius = 0.15f;
			go.AddComponent<Animator>();
			MissileScript script = go.AddComponent<MissileScript>();
			script.m_particles = Particles(Obj("Trail", go.transform), 1, true);
			script.m_max_speed = 5;
			script.m_turning_clamp = 6;
			return go;
		});
		GameObject firework = EngineHost.Prefab(() =>
		{
			GameObject go = Obj("Firework");
			Draw(go, 20, 20);
			go.AddComponent<AudioSource>();
			FireworkController f = go.AddComponent<FireworkController>();
			f.m_animator = go.AddComponent<Animator>();
			f.m_max_life = new Vector2(0.8f, 1.5f);
			f.m_vel_x_limit = new Vector2(-1, 1);
			f.m_vel_y_limit = new Vector2(3, 5);
			f.m_vel_lifetime = new Vector3(0, 0.5f, 0);
			f.m_launch_clip = new AudioClip();
			f.m_detonate_clip = new AudioClip();
			return go;
		});
		GameObject cloud = EngineHost.Prefab(() => { GameObject go = Obj("Cloud"); Draw(go, 200, 100); go.AddComponent<CloudScript>(); return go; });
		GameObject stars = SpritePrefab("Stars", 600, 600);
		GameObject moon = EngineHost.Prefab(() => { GameObject go = Obj("Moon"); Draw(go, 150, 150); go.AddComponent<MoonScript>(); return go; });

		// The main camera holds the game's managers, and the menu as its children.
		GameObject cam = Obj("Main Camera", null, 0, 3, -10);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioSource>().loop = true;
		GameManager manager = cam.AddComponent<GameManager>();
		cam.AddComponent<InputScript>();
		cam.AddComponent<CameraScript>().SmoothTime = 0.5f;

		GameObject bg = Obj("Background Camera", null, -10, 3, -10);
		bg.AddComponent<Camera>();
		BackgroundScript sky = bg.AddComponent<BackgroundScript>();
		sky.BackgroundColours = new Color[14];
		// Dividing by 13 makes the ends exact: colour 0 is the light blue and colour 13 the
		// near-black night.
		for (int i = 0; i < 14; i++) sky.BackgroundColours[i] = Color.Lerp(new Color(0.5f, 0.8f, 1f), new Color(0.02f, 0.02f, 0.1f), i / 13f);
		sky.TransitionDistance = 6;
		sky.TransitionSpeed = 1;
		sky.Clouds = Blanks(3, 200, 100);
		sky.m_cloud_pool = Pool("Cloud Pool", cloud, 12);
		sky.Stars = stars;
		sky.Moon = moon;

		GameObject hook_end = Obj("Hook End");
		hook_end.tag = "HookEnd";
		Draw(hook_end, 20, 20);

		GameObject player = Obj("Player", null, 0, 0.17f);
		// SpikeScript reacts only to colliders tagged "Player", so this tag is what lets a bomb
		// kill.
		player.tag = "Player";
		player.AddComponent<Rigidbody2D>().isKinematic = true;
		player.AddComponent<CircleCollider2D>().radius = 0.6f;
		player.AddComponent<Animator>();
		player.AddComponent<AudioSource>();
		GameObject character = Obj("Character", player.transform);
		GameObject arm = Obj("Arm", player.transform, 0.2f, 0.14f);
		GameObject hook_loc = Obj("HookLoc", arm.transform, 0.15f, 0);
		hook_loc.AddComponent<LineRenderer>();
		hook_loc.AddComponent<ParticleSystem>().loop = true;
		Particles(Obj("HookParticles", arm.transform), 0.3f);
		PlayerController pc = player.AddComponent<PlayerController>();
		pc.m_body_renderer = Draw(character, 100, 150);
		pc.m_arm_renderer = Draw(arm, 60, 20);
		pc.m_character = character.transform;
		pc.m_arms = Blanks(4, 60, 20);
		pc.m_fall_sound = new AudioClip();
		pc.m_jetpack_source = Obj("Jetpack Sound", player.transform).AddComponent<AudioSource>();
		pc.m_jetpack_renderer = Draw(Obj("Jetpack", player.transform, -0.3f, 0), 40, 60);
		pc.m_second_chance_renderer = Draw(Obj("Shield", player.transform), 160, 160);

		SpawnScript spawner = Obj("Spawner").AddComponent<SpawnScript>();
		spawner.m_hook_pool = Pool("Point Hook Pool", point, 8);
		// Five special pools of three each, in the HookType order that follows POINT.
		spawner.m_special_hook_pools = new[] { Pool("Combo Hook Pool", combo, 3), Pool("Jetpack Hook Pool", jetpack, 3),
			Pool("Missile Hook Pool", missile_hook, 3), Pool("Pulling Hook Pool", pulling, 3), Pool("Second Chance Hook Pool", second_chance, 3) };
		spawner.m_bomb_pool = Pool("Bomb Pool", bomb, 8);

		GameObject tutorial = Obj("Tutorial", null, 0.8f, 0);
		Draw(tutorial, 80, 80);

		// The game scene opens on the main menu, the state every Slide starts from.
		manager.m_state = GameState.MAIN_MENU;
		manager.m_player = pc;
		manager.m_spawn_script = spawner;
		manager.m_tutorial = tutorial.AddComponent<TutorialController>();
		manager.m_firework = firework;
		manager.m_nearmiss_pool = Pool("Near Miss Pool", SpritePrefab("Near Miss Text", 80, 30), 4);
		manager.m_missile_pool = Pool("Missile Pool", missile, 6);
		manager.m_combo_pool = Pool("Combo Pool", SpritePrefab("Combo Text", 80, 30), 4);
		manager.m_score_text = Number(cam.transform, "Score", 0, 6.5f);
		// The score slides from y 6.5 on the menu to 4 while playing and 1.5 at game over.
		Slide(manager.m_score_text.gameObject, new Vector3(0, 6.5f, 10), new Vector3(0, 4, 10), new Vector3(0, 1.5f, 10));

		TextNumber combo_number = Number(cam.transform, "Combo", 1.8f, 4);
		combo_number.gameObject.AddComponent<ComboTrackerScript>().ComboText = Draw(Obj("Combo Label", combo_number.transform, -0.5f, 0), 30, 30);

		// Buttons are camera children at local z 10, in front of the camera; while playing they
		// slide down to the hidden y, -8 or -9, below the view.
		PlayButton play = Button<PlayButton>(cam.transform, "Play", 0, -0.5f, -8);
		// Sharing one sprite for up and down means a press does not change how the button looks.
		play.Up = play.Down = Blank(160, 80);
		LeaderboardButton leaderboard = Button<LeaderboardButton>(cam.transform, "Leaderboard", -1.2f, -2, -9);
		leaderboard.Up = leaderboard.Down = Blank(160, 80);
		AchievementButton achievements = Button<AchievementButton>(cam.transform, "Achievements", 1.2f, -2, -9);
		achievements.Up = achievements.Down = Blank(160, 80);
		SoundButton sound = Button<SoundButton>(cam.transform, "Sound", -1.2f, -3.2f, -9);
		sound.OnSpriteUp = sound.OnSpriteDown = Blank(160, 80);
		sound.OffSpriteUp = sound.OffSpriteDown = Blank(160, 80);
		FacebookButton share = Button<FacebookButton>(cam.transform, "Share", 1.2f, -3.2f, -9);
		share.Up = share.Down = Blank(160, 80);
		share.m_share = Obj("Share Sheet Manager").AddComponent<ShareSheetManager>();

		GameObject rate = Obj("Rate Popup", cam.transform, 0, 1.5f, 10);
		Draw(rate, 300, 150);
		// The 3 by 1.5 collider matches the 300 by 150 sprite. RateManager hides both renderers
		// and collider in its Awake until a prompt is due.
		rate.AddComponent<BoxCollider2D>().size = new Vector2(3, 1.5f);
		manager.m_rate = rate.AddComponent<RateManager>();
	}
	#endregion
}
