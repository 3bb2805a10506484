// Jobs J29-J33, J41: the level end and its screen, the challenges C04 and C05, tutorials, the final
// section of level 15, audio and the scenery helpers, in a level scene as the tests build it.
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Items = InventoryDataManager.Items;
using Worlds = LevelSequence.Worlds;
using Levels = LevelSequence.Levels;

public class LevelFlowTests
{
	static GameObject _prefabs;
	static GameObject _player;
	static UIController _ui;

	#region Scene building
	static GameObject Prefab(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = (parent ?? _prefabs).transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		return Prefab(name, parent).AddComponent<T>();
	}

	static T Sound<T>(GameObject go, float length = 0.2f) where T : SoundEffectsManager
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = new AudioClip("sfx", length);
		source.playOnAwake = false;
		return go.AddComponent<T>();
	}

	static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method)
	{
		UIButton button = Child<UIButton>(parent, name);
		button.onClick.Add(new EventDelegate(target, method));
		return button;
	}

	static void Click(Component screen, string button)
	{
		foreach (UIButton b in screen.GetComponentsInChildren<UIButton>(true))
		{
			if (b.name == button) b.SendMessage("OnClick");
		}
	}

	static UISprite Sprites(GameObject go, string prefix, int count)
	{
		UIAtlas atlas = Prefab("Atlas").AddComponent<UIAtlas>();
		for (int i = 0; i < count; i++) atlas.spriteList.Add(new UISpriteData { name = prefix + i.ToString("00") });
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.atlas = atlas;
		return sprite;
	}

	static LevelProperties Level
	{
		get { return GameManager.Instance.LevelProperties; }
	}

	/// <summary>
	/// The UI root with its controller and the screen prefabs the jobs open: message, loading
	/// screen, activity indicator, end level and tutorials.
	/// </summary>
	static void BuildUI()
	{
		GameObject root = new GameObject("UI Root");
		root.SetActive(false);
		_ui = root.AddComponent<UIController>();
		_ui._activityIndicatorPrefab = Prefab("ActivityIndicator");
		_ui._messagePrefab = Prefab("Message");
		_ui._messagePrefab.AddComponent<UIMessageHandler>();
		Child<UILabel>(_ui._messagePrefab, "Text").gameObject.AddComponent<TweenAlpha>().enabled = false;

		GameObject loading = Prefab("Loading");
		UILoadingScreenHandler handler = loading.AddComponent<UILoadingScreenHandler>();
		handler._titleText = Child<UILabel>(loading, "Title");
		handler._hintText = Child<UILabel>(loading, "Hint");
		handler._hints = new List<UILoadingScreenHandler.Hints> { new UILoadingScreenHandler.Hints { hint = "Swing!", toWorld = Worlds.RockyCaves, toLevel = Levels.LevelFifteen } };
		handler._madu = Prefab("MaduBackdrop");
		handler._hourGlass = Prefab("HourGlass", loading);
		handler._loadingText = Prefab("LoadingText", loading);
		handler._startLevelButton = Button(loading, "Start", handler, "ShowNextLevel").gameObject;
		_ui._loadingScreenPrefab = loading;

		_ui._endLevelPrefab = EndLevelPrefab();
		_ui._tutorialPrefab = Prefab("Tutorial");
		Sound<SoundEffectManager>(_ui._tutorialPrefab);
		UITutorialHandler tutorial = _ui._tutorialPrefab.AddComponent<UITutorialHandler>();
		tutorial._sprite = Sprites(Prefab("Sprite", _ui._tutorialPrefab), "Tap_", 3);
		tutorial._sprite.gameObject.AddComponent<UISpriteAnimation>();
		tutorial._closeButton = Button(_ui._tutorialPrefab, "Close", tutorial, "CloseTutorial").gameObject;
		tutorial._closeButton.SetActive(false);
		root.SetActive(true);
	}

	static GameObject EndLevelPrefab()
	{
		// The handler sits on the last child, so the widgets' sounds are awake when it starts counting
		GameObject screen = Prefab("EndLevel");
		GameObject buttons = new GameObject("Buttons");
		buttons.SetActive(false);
		Sound<SoundEffectManager>(buttons);
		UIEndLevelHandler handler = buttons.AddComponent<UIEndLevelHandler>();
		GameObject clock = Prefab("Clock", screen);
		Sprites(clock, "Clock", 2);
		clock.AddComponent<UISpriteAnimation>();
		handler._time = Child<UILabel>(clock, "Time");
		handler._scarabs = Child<UILabel>(screen, "Scarabs");
		handler._score = Child<UILabel>(screen, "Score");
		Sound<SoundEffectManager>(handler._score.gameObject);
		handler._scarabAnimation = Sprites(Prefab("ScarabIcon", screen), "Scarab", 11).gameObject.AddComponent<UISpriteSteppedAnimation>();
		UISprite[] pyramids = new UISprite[3];
		for (int i = 0; i < 3; i++)
		{
			pyramids[i] = Child<UISprite>(screen, "Pyramid" + i);
			pyramids[i].gameObject.AddComponent<TweenAlpha>().enabled = false;
			pyramids[i].gameObject.AddComponent<TweenScale>().enabled = false;
			Sound<SoundEffectManager>(pyramids[i].gameObject);
			Child<ParticleSystem>(pyramids[i].gameObject, "Sparkles");
		}
		handler._pyramidLeft = pyramids[0];
		handler._pyramidRight = pyramids[1];
		handler._pyramidMiddle = pyramids[2];
		handler._highscore = Prefab("Highscore", screen);
		handler._highscore.AddComponent<UILabel>();
		handler._highscore.AddComponent<TweenScale>().enabled = false;
		handler._highscore.AddComponent<TweenColor>().enabled = false;
		Sound<SoundEffectManager>(handler._highscore);
		Child<ParticleSystem>(handler._highscore, "Sparkles");
		buttons.transform.parent = screen.transform;
		buttons.SetActive(true);
		foreach (string name in new[] { "RestartLevel", "GoToWorldMap", "FacebookShare", "GoToNextLevel" })
		{
			Button(buttons, name, handler, name);
		}
		return screen;
	}

	/// <summary>
	/// A level scene: managers, music, cameras, level areas, the scarabs, the level properties, the
	/// player, Madu with his chat bubble, the UI and what `levelObjects` adds.
	/// </summary>
	static void BuildLevel(Action levelObjects = null, params Vector3[] scarabs)
	{
		new GameObject("GameManager").AddComponent<GameManager>();
		_prefabs = new GameObject("Prefabs");
		_prefabs.SetActive(false);
		GameObject audio = new GameObject("Audio");
		audio.AddComponent<AudioSource>().clip = new AudioClip("theme", 30f);
		audio.AddComponent<SceneAudioManager>();
		new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -20);
		new GameObject("UICamera") { tag = "MainUICamera" }.AddComponent<UICamera>();
		GameObject areas = new GameObject("LevelAreas") { tag = "LevelAreas" };
		areas.AddComponent<TapGesture>();
		areas.AddComponent<ScaleGesture>();

		foreach (Vector3 position in scarabs ?? new Vector3[0]) AddScarab(position);
		GameObject level = new GameObject("Level");
		level.SetActive(false);
		LevelProperties properties = level.AddComponent<LevelProperties>();
		properties._targetTimeSeconds = 100f;
		properties._suggestedPowerups = new List<PowerupBarUI.Powerups>();
		level.SetActive(true);

		_player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
		_player.SetActive(false);
		_player.AddComponent<Rigidbody>();
		_player.AddComponent<SphereCollider>();
		Child<MeshRenderer>(_player, "Body");
		_player.AddComponent<PlayerHitPoints>();
		_player.AddComponent<BandageManager>();
		SlingshotHandler slingshot = _player.AddComponent<SlingshotHandler>();
		slingshot._slingStartSound = Sound<SoundEffectPlayRandom>(Prefab("SlingSound", _player));
		slingshot._slingStartSound._soundEffects = new List<AudioClip> { new AudioClip("sling", 0.5f) };
		slingshot._releaseSound = Sound<SoundEffectsManager>(Prefab("ReleaseSound", _player));
		_player.AddComponent<PanGesture>();
		_player.AddComponent<ShowPlayer>();
		_player.AddComponent<ActionManager>();
		_player.SetActive(true);
		GameObject madu = new GameObject("Madu") { tag = "Madu" };
		MaduChat chat = madu.AddComponent<MaduChat>();
		chat._chatBubble = Prefab("Bubble", madu);
		chat._chatLabel = Child<UILabel>(chat._chatBubble, "Text");

		BuildUI();
		if (levelObjects != null) levelObjects();
	}

	/// <summary>
	/// Plays a level as the level select does: the level is loaded behind the loading screen, whose
	/// start button shows the scene that `build` makes.
	/// </summary>
	static void PlayLevel(Worlds world, Levels level, Action build)
	{
		LevelSequence.WorldLevel worldLevel = new LevelSequence.WorldLevel(world, level);
		EngineHost.RegisterScene(worldLevel.ToString(), build);
		new GameObject("GameManager").AddComponent<GameManager>();
		_prefabs = new GameObject("Prefabs");
		_prefabs.SetActive(false);
		BuildUI();
		DataManager.Instance.GameSettings.Set("ShowAdvertProbability", -100);
		Assert.True(LevelSequence.Instance.LoadLevel(worldLevel, false));
		StartLoadedLevel();
	}

	static void StartLoadedLevel()
	{
		UILoadingScreenHandler loading = Object.FindObjectOfType<UILoadingScreenHandler>();
		Assert.True(EngineHost.RunUntil(() => loading._startLevelButton.activeSelf, 200));
		Click(loading, "Start");
		EngineHost.RunFrames(2);
	}

	static Scarab AddScarab(Vector3 position)
	{
		GameObject go = new GameObject("Scarab");
		go.transform.position = position;
		go.AddComponent<SphereCollider>().isTrigger = true;
		Child<MeshRenderer>(go, "Mesh");
		Child<ParticleSystem>(go, "Glow");
		Sound<SoundEffectManager>(go);
		return go.AddComponent<Scarab>();
	}

	static EndPlatform AddEndPlatform(Vector3 position)
	{
		GameObject go = new GameObject("EndPlatform");
		go.SetActive(false);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().isTrigger = true;
		Prefab("EndPoint", go).transform.localPosition = new Vector3(0, 1, 0);
		foreach (string name in new[] { "EndEffectSmoke", "EndEffectGlitters", "FinishEffectGlitters", "FinishEffectSmoke" })
		{
			Child<ParticleSystem>(go, name).duration = 1f;
		}
		Child<Light>(go, "Light");
		Sound<SoundEffectManager>(go);
		EndPlatform platform = go.AddComponent<EndPlatform>();
		platform._isActivated = true;
		go.SetActive(true);
		return platform;
	}

	static void Touch(Component trigger, string message = "OnTriggerEnter")
	{
		trigger.gameObject.SendMessage(message, _player.collider);
	}

	static bool AchievementUnlocked(string name)
	{
		return PlayGameServices.getAllAchievementMetadata().Find(a => a.name == name).state == 0;
	}

	static T Label<T>(string name) where T : MonoBehaviour
	{
		GameObject go = new GameObject(name);
		go.AddComponent<UILabel>();
		return go.AddComponent<T>();
	}

	/// <summary>The challenge UI with its +/- time pop-ups, which fade and go.</summary>
	static C04UIController ChallengeUI()
	{
		C04UIController ui = new GameObject("ChallengeUI").AddComponent<C04UIController>();
		ui._increaseTimePrefab = Prefab("Increase");
		ui._decreaseTimePrefab = Prefab("Decrease");
		foreach (GameObject popup in new[] { ui._increaseTimePrefab, ui._decreaseTimePrefab })
		{
			GameObject text = Child<UILabel>(popup, "Text").gameObject;
			text.AddComponent<TweenAlpha>().duration = 1f;
			text.AddComponent<C04UITimeDiffHandler>();
		}
		return ui;
	}

	static string[] Texts(Component root)
	{
		return Array.ConvertAll(root.GetComponentsInChildren<UILabel>(), l => l.text);
	}

	static string[] Messages()
	{
		return Array.ConvertAll(Object.FindObjectsOfType<UIMessageHandler>(), m => m.GetComponentInChildren<UILabel>().text);
	}

	static void Hit(Component target, GameObject by)
	{
		target.SendMessage("OnCollisionEnter", new Collision(by.collider));
	}

	static GameObject Bandage()
	{
		GameObject end = new GameObject("BandageEnd") { layer = LayerMask.NameToLayer("Bandages") };
		end.AddComponent<SphereCollider>();
		end.AddComponent<HitObject>()._destroyOnHit = false;
		return end;
	}

	static C04EnemyHandler Enemy(EnemyAchievementsHandler.Enemies kind, GameObject parent = null)
	{
		GameObject go = new GameObject(kind.ToString());
		if (parent != null) go.transform.parent = parent.transform;
		go.SetActive(false);
		C04EnemyHandler enemy = go.AddComponent<C04EnemyHandler>();
		enemy._enemy = kind;
		enemy._snakeKilled = Prefab("SnakeKilled", go);
		enemy._scorpionKilled = Prefab("ScorpionKilled", go);
		foreach (GameObject effect in new[] { enemy._snakeKilled, enemy._scorpionKilled })
		{
			effect.AddComponent<ParticleSystem>();
			Sound<SoundEffectManager>(effect);
		}
		go.SetActive(true);
		return enemy;
	}

	static TutorialSequenceHandler Sequence(string name, params TutorialStepHandler[] steps)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.AddComponent<OnTrigger>();
		TutorialSequenceHandler sequence = go.AddComponent<TutorialSequenceHandler>();
		sequence._tutorialSteps = new List<TutorialStepHandler>(steps);
		go.SetActive(true);
		return sequence;
	}

	static TutorialStepHandler Step(GameObject trigger = null, GameObject glowing = null, GameObject uiMarker = null, UIButton button = null)
	{
		TutorialStepHandler step = new GameObject("Step").AddComponent<TutorialStepHandler>();
		step._tutorialTriggers = new List<GameObject>(trigger != null ? new[] { trigger } : new GameObject[0]);
		step._tutorialObjects = new List<GameObject>(glowing != null ? new[] { glowing } : new GameObject[0]);
		step._tutorialUIMarkers = new List<GameObject>(uiMarker != null ? new[] { uiMarker } : new GameObject[0]);
		step._tutorialButtons = new List<GameObject>();
		step._tutorialMarkers = new List<UIRoot>();
		step._tutorialEnemies = new List<GameObject>();
		step._tutorialUIButton = button;
		return step;
	}
	#endregion

	[Fact]
	public void J29_EndPlatformCompletesTheLevelScoresStarsUnlocksAndShowsTheEndScreen()
	{
		TestWorld.Reset();
		PlayGameServices.authenticate();
		DataManager.Instance.Achievements.Load(DataProcessType.CloudOnly);
		WorldsDataManager worlds = DataManager.Instance.Worlds;
		LevelSequence.WorldLevel current = new LevelSequence.WorldLevel(Worlds.Temple, Levels.LevelFive);
		for (Levels l = Levels.LevelOne; l < Levels.LevelFive; l++)
		{
			worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(Worlds.Temple, l));
			worlds.UpdateStars(new LevelSequence.WorldLevel(Worlds.Temple, l), WorldsDataManager.LevelStars.ThreeStars);
		}
		worlds.UnlockWorldLevel(current);
		EndPlatform platform = null;
		PlayLevel(Worlds.Temple, Levels.LevelFive, () => BuildLevel(() => platform = AddEndPlatform(new Vector3(20, 0, 0)), Vector3.zero, new Vector3(5, 0, 0)));
		Assert.Equal(2, Level.TargetScarabsCount);

		// One of two scarabs, then the end platform
		Touch(Object.FindObjectsOfType<Scarab>()[0]);
		EngineHost.RunFrames(60);
		Assert.Equal(1, Level.ScarabsCollected);
		_player.transform.position = new Vector3(19, 1, 0);
		Touch(platform);
		Assert.True(Level.IsLevelCompleted);
		int elapsed = Level.TimeElapsed;
		int points = 1000 + (100 - elapsed) * 200;
		Assert.Equal(points, Level.TotalPoints);
		Assert.Equal(3, Level.StarsObtained());

		UIEndLevelHandler screen = null;
		Assert.True(EngineHost.RunUntil(() => (screen = Object.FindObjectOfType<UIEndLevelHandler>()) != null, 1000, 0.05f));
		Assert.False(_player.GetComponentInChildren<MeshRenderer>().enabled);
		Assert.True(worlds.IsLevelUnlocked(new LevelSequence.WorldLevel(Worlds.Temple, Levels.LevelSix)));
		Assert.Equal(1, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));

		// The count-up, the pyramids and the new highscore; the fifth three-star level of the world
		EngineHost.RunFrames(200);
		Assert.Equal(points, worlds.GetHighscore(current));
		Assert.Equal(WorldsDataManager.LevelStars.ThreeStars, worlds.GetStars(current));
		Assert.True(AchievementUnlocked("THE_PERFECT_PYRAMID_1_ID"));
		Assert.Equal(points.ToString(), screen._score.text);
		Assert.Equal("1/2", screen._scarabs.text);
		Assert.Equal("Scarab05", screen._scarabAnimation.GetComponent<UISprite>().spriteName);
		TimeSpan left = TimeSpan.FromSeconds(100 - elapsed);
		Assert.Equal(string.Format("{0}:{1:00}", left.Minutes, left.Seconds), screen._time.text);
		Assert.Equal(points.ToString(), screen._highscore.GetComponent<UILabel>().text);
		foreach (UISprite pyramid in new[] { screen._pyramidLeft, screen._pyramidRight, screen._pyramidMiddle })
		{
			Assert.True(pyramid.GetComponentInChildren<ParticleSystem>().isPlaying);
		}

		// Share on Facebook signs in first; then the next level loads
		Click(screen, "FacebookShare");
		Assert.True(FB.IsLoggedIn);
		EngineHost.RegisterScene("W01L06", () => new GameObject("Level six"));
		Click(screen, "GoToNextLevel");
		Assert.Equal("W01L06", GameManager.Instance.LevelSequence.CurrentLevel.ToString());
		StartLoadedLevel();
		Assert.NotNull(GameObject.Find("Level six"));
	}

	[Fact]
	public void J30_C04SnakesAddTimeScorpionsTakeItAndTheChallengeEndsOnTheWorldMap()
	{
		TestWorld.Reset();
		C04ChallengeManager challenge = null;
		C04EnemyParentHandler spawner = null;
		C04UIController ui = null;
		BuildLevel(() =>
		{
			ui = ChallengeUI();
			Label<C04TimeLeftUI>("TimeLeft");
			Label<C04SnakesKilledUI>("SnakesKilled");
			GameObject hole = new GameObject("Hole");
			hole.SetActive(false);
			spawner = hole.AddComponent<C04EnemyParentHandler>();
			spawner._snake = Enemy(EnemyAchievementsHandler.Enemies.Snake, hole);
			spawner._scorpion = Enemy(EnemyAchievementsHandler.Enemies.Scorpion, hole);
			spawner._seed = 3;
			hole.SetActive(true);
			challenge = new GameObject("Challenge").AddComponent<C04ChallengeManager>();
			challenge._enemyParent = new List<C04EnemyParentHandler> { spawner };
			challenge._activatables = new List<ActivatableObject>();
		});
		EngineHost.RegisterScene("MainMenu", () => new GameObject("Menu"));
		Assert.Contains("Stage 1", Messages());

		// A snake takes two bandage hits and gives two seconds; a scorpion takes three
		C04EnemyHandler snake = Enemy(EnemyAchievementsHandler.Enemies.Snake);
		C04EnemyHandler scorpion = Enemy(EnemyAchievementsHandler.Enemies.Scorpion);
		GameObject bandage = Bandage();
		Hit(snake, bandage);
		Assert.Equal(0, challenge.KilledSnakes);
		Hit(snake, bandage);
		Assert.Equal(1, challenge.KilledSnakes);
		Assert.False(snake.gameObject.activeSelf);
		Assert.True(snake._snakeKilled.GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal("1", Object.FindObjectOfType<C04SnakesKilledUI>().GetComponent<UILabel>().text);
		Assert.Equal(32, challenge.RemainingTime);
		Hit(scorpion, bandage);
		Assert.Equal(29, challenge.RemainingTime);
		Assert.Equal("29", Object.FindObjectOfType<C04TimeLeftUI>().GetComponent<UILabel>().text);
		Assert.Equal(new[] { "+2", "-3" }, Texts(ui));
		EngineHost.RunFrames(30, 0.05f);
		Assert.Empty(Texts(ui));
		Assert.Equal(28, challenge.RemainingTime);

		// Stage 2 at twenty seconds respawns faster; at zero the spawners stop and the map loads
		Assert.True(EngineHost.RunUntil(() => Array.IndexOf(Messages(), "Stage 2") >= 0, 600, 0.05f));
		Assert.Equal(20, Level.TimeElapsed);
		Assert.Equal(1, spawner.MinRespawnTime);
		Assert.True(EngineHost.RunUntil(() => challenge.RemainingTime == 0, 600, 0.05f));
		Assert.False(spawner.gameObject.activeSelf);
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("Menu") != null, 200, 0.05f));
	}

	[Fact]
	public void J30_C05ScarabsOnTheWheelAddTimeAndRespawnTrapsTakeTime()
	{
		TestWorld.Reset();
		C05ChallengeManager challenge = null;
		C04UIController ui = null;
		List<C05Scarab> scarabs = new List<C05Scarab>();
		BuildLevel(() =>
		{
			ui = ChallengeUI();
			Label<C05TimeLeftUI>("TimeLeft");
			Label<C05ScarabsCollected>("Collected");
			Rotate wheel = new GameObject("Wheel").AddComponent<Rotate>();
			for (int i = 0; i < 9; i++)
			{
				GameObject go = new GameObject("Scarab" + i);
				go.transform.parent = wheel.transform;
				go.transform.position = new Vector3(i * 3, 0, 0);
				go.AddComponent<SphereCollider>().isTrigger = true;
				Child<MeshRenderer>(go, "Mesh");
				Child<ParticleSystem>(go, "Glow");
				Sound<SoundEffectManager>(go);
				scarabs.Add(go.AddComponent<C05Scarab>());
			}
			GameObject manager = new GameObject("Challenge");
			manager.SetActive(false);
			challenge = manager.AddComponent<C05ChallengeManager>();
			challenge._wheel = wheel;
			manager.SetActive(true);
		});
		Func<int> shown = () => scarabs.FindAll(c => !c.IsCollected && c.GetComponentInChildren<MeshRenderer>().enabled).Count;
		Assert.Equal(8, shown());
		Assert.InRange(challenge._wheel._speed, 5, 14);

		// The player takes a scarab: two seconds more, and the one hidden scarab comes back
		C05Scarab taken = scarabs.Find(c => !c.IsCollected);
		_player.transform.position = taken.transform.position;
		Touch(taken);
		EngineHost.RunFrames(1);
		Assert.True(taken.IsCollected);
		Assert.False(taken.GetComponentInChildren<MeshRenderer>().enabled);
		Assert.Equal(8, shown());
		Assert.Equal(1, challenge.ScarabsCollected);
		Assert.Equal("1", Object.FindObjectOfType<C05ScarabsCollected>().GetComponent<UILabel>().text);
		Assert.Equal(32, challenge.RemainingTime);

		GameObject trap = new GameObject("Trap");
		trap.AddComponent<C05TrapHandler>()._timeDecrease = -5;
		trap.SendMessage("OnCollisionEnter", new Collision(_player.collider));
		Assert.Equal(27, challenge.RemainingTime);
		Assert.Equal("27", Object.FindObjectOfType<C05TimeLeftUI>().GetComponent<UILabel>().text);
		Assert.Equal(new[] { "+2", "-5" }, Texts(ui));

		Assert.True(EngineHost.RunUntil(() => challenge.RemainingTime == 0, 600, 0.05f));
		Assert.Equal(0, shown());
	}

	[Fact]
	public void J31_TutorialStepsFollowThePlayerAndEndInTheNextTutorialAndAPopUp()
	{
		TestWorld.Reset();
		TutorialSequenceHandler first = null, next = null;
		GameObject spot = null, pole = null, marker = null, nextSpot = null;
		UIButton tutorialButton = null, other = null;
		bool finished = false;
		BuildLevel(() =>
		{
			spot = new GameObject("Spot");
			nextSpot = new GameObject("NextSpot");
			pole = new GameObject("Pole");
			pole.AddComponent<BoxCollider>();
			Child<MeshRenderer>(pole, "Mesh");
			marker = new GameObject("Marker");
			marker.SetActive(false);
			tutorialButton = new GameObject("PauseButton").AddComponent<UIButton>();
			other = new GameObject("DetachButton").AddComponent<UIButton>();
			GameObject popUp = new GameObject("PopUp");
			popUp.SetActive(false);
			ActivatableUI ui = popUp.AddComponent<ActivatableUI>();
			ui._uiElementToActivate = ActivatableUI.UIElement.Tutorial;
			ui._tutorialToShow = UITutorialHandler.Tutorial.Slingshot;
			ui._pause = true;
			popUp.SetActive(true);
			next = Sequence("NextTutorial", Step(trigger: nextSpot));
			first = Sequence("Tutorial", Step(trigger: spot, uiMarker: marker), Step(glowing: pole), Step(button: tutorialButton));
			first._nextTutorial = next;
			first._activatables.Add(ui);
			first._onTutorialFinished = () => finished = true;
		});

		// Walk in: the first step marks a spot to reach
		Touch(first);
		Assert.True(marker.activeSelf);
		Touch(spot.GetComponent<TutorialTrigger>());
		EngineHost.RunFrames(1);
		Assert.True(spot == null);
		Assert.False(marker.activeSelf);

		// A glowing pole to shoot a bandage at
		GlowingEffect glow = pole.GetComponent<GlowingEffect>();
		Assert.True(glow.enabled);
		pole.SendMessage("OnCollisionEnter", new Collision(Bandage().collider));
		Assert.False(glow.enabled);

		// Only the tutorial's button can be pressed
		Assert.False(other.isEnabled);
		Assert.True(tutorialButton.isEnabled);
		tutorialButton.SendMessage("OnClick");
		Assert.True(other.isEnabled);
		Assert.True(finished);
		Assert.True(next.IsInitialized);
		Assert.NotNull(nextSpot.GetComponent<TutorialTrigger>());

		// The pop-up pauses the game until it is closed
		UITutorialHandler tutorial = Object.FindObjectOfType<UITutorialHandler>();
		Assert.Equal("Slingshot_00", tutorial._sprite.spriteName);
		Assert.Equal("Slingshot", tutorial._sprite.GetComponent<UISpriteAnimation>().namePrefix);
		Assert.True(GameManager.Instance.PauseGame.IsPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(EngineHost.RunUntil(() => tutorial._closeButton.activeSelf, 120));
		Click(tutorial, "Close");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(EngineHost.RunUntil(() => tutorial == null, 60));
	}
}
