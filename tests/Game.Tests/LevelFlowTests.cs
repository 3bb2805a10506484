// Jobs J29-J33, J41: the level end and its screen, the challenges C04 and C05, tutorials, the final
// section of level 15, audio and the scenery helpers, in a level scene as the tests build it.
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;
using static TestWorld;
using Object = UnityEngine.Object;
using Worlds = LevelSequence.Worlds;
using Levels = LevelSequence.Levels;

/// <summary>
/// Builds whole level scenes in the test engine, drives them with trigger and collision messages,
/// and checks the end of a level, the challenges, tutorials, level fifteen, audio and scenery
/// helpers. Most helpers create an object inactive, fill in its handler's fields and only then
/// activate it. `BuildLevel` makes the managers, cameras, player, Madu and UI, then runs the
/// caller's `levelObjects`; `PlayLevel` goes through the loading screen instead. The static
/// `_player` is shared state: `BuildLevel` sets it, and `Touch` and the tests read it. A scene must
/// therefore be built before any `Touch`, and each test calls `TestWorld.Reset` first.
/// </summary>
public class LevelFlowTests
{
	/// <summary>
	/// The player of the latest built scene. `Touch` sends its collider, and tests move it to place
	/// it on platforms or scarabs.
	/// </summary>
	static GameObject _player;

	#region Scene building
	// The level's sounds here do not play on awake.
	static T Sound<T>(GameObject go, float length = 0.2f) where T : Component
	{
		// The clip length defaults to 0.2 s. `AddCart` passes 5 s so that its rolling sound is
		// still playing when the tests check it.
		return TestWorld.Sound<T>(go, length, false);
	}

	static GameObject Button(GameObject parent, string name, MonoBehaviour target)
	{
		// The child's name is also the method name that the NGUI `EventDelegate` invokes on
		// `target`. For example, "ShowNextLevel" calls that method on the loading screen handler,
		// so every name passed here must match a method of its target.
		UIButton button = Child<UIButton>(parent, name);
		button.onClick.Add(new EventDelegate(target, name));
		return button.gameObject;
	}

	static void Touch(Component trigger, string message = "OnTriggerEnter")
	{
		// `SendMessage` calls `OnTriggerEnter`, or the given message such as "OnTriggerExit", with
		// the player's collider on every script of the trigger's object. Triggers therefore fire
		// without the bodies moving or physics running.
		trigger.SendMessage(message, _player.collider);
	}

	static void Hit(Component target, Collider by)
	{
		// The target's `OnCollisionEnter` gets a `Collision` built around `by`. Whatever reacts
		// depends on that collider's object: its layer (Bandages or Player) and its parents, as
		// the cart test's bandage end shows.
		target.SendMessage("OnCollisionEnter", new Collision(by));
	}

	/// <summary>The UI root with its controller and the prefabs of the message, loading, end-level and tutorial screens.</summary>
	static void BuildUI()
	{
		// The root is activated only at the end, after every prefab field of the controller has
		// been assigned.
		GameObject root = Inactive("UI Root");
		UIController ui = root.AddComponent<UIController>();
		ui._activityIndicatorPrefab = Prefab("ActivityIndicator");
		ui._messagePrefab = Prefab("Message");
		ui._messagePrefab.AddComponent<UIMessageHandler>();
		Child<UILabel>(ui._messagePrefab, "Text").gameObject.AddComponent<TweenAlpha>().enabled = false;

		GameObject loading = ui._loadingScreenPrefab = Prefab("Loading");
		UILoadingScreenHandler handler = loading.AddComponent<UILoadingScreenHandler>();
		handler._titleText = Child<UILabel>(loading, "Title");
		handler._hintText = Child<UILabel>(loading, "Hint");
		// A single hint, tied to RockyCaves level fifteen.
		handler._hints = new List<UILoadingScreenHandler.Hints> { new UILoadingScreenHandler.Hints { hint = "Swing!", toWorld = Worlds.RockyCaves, toLevel = Levels.LevelFifteen } };
		handler._madu = Prefab("MaduBackdrop");
		handler._hourGlass = Prefab("HourGlass", loading);
		handler._loadingText = Prefab("LoadingText", loading);
		// `StartLoadedLevel` waits for this button to become active before clicking it.
		handler._startLevelButton = Button(loading, "ShowNextLevel", handler);

		ui._endLevelPrefab = EndLevelPrefab();
		GameObject tutorialScreen = ui._tutorialPrefab = Prefab("Tutorial");
		Sound<SoundEffectManager>(tutorialScreen);
		UITutorialHandler tutorial = tutorialScreen.AddComponent<UITutorialHandler>();
		tutorial._sprite = Child<UISprite>(tutorialScreen, "Sprite");
		tutorial._sprite.gameObject.AddComponent<UISpriteAnimation>();
		tutorial._closeButton = Button(tutorialScreen, "CloseTutorial", tutorial);
		// The close button starts hidden. The tutorial test waits up to 120 frames for it to
		// appear before it clicks.
		tutorial._closeButton.SetActive(false);
		root.SetActive(true);
	}

	static GameObject EndLevelPrefab()
	{
		// The handler sits on the last child, so the widgets' sounds are awake when it starts counting
		GameObject screen = Prefab("EndLevel");
		// The object stays inactive until it is parented under the screen and every field of its
		// handler is set. Only then is it activated.
		GameObject buttons = Inactive("Buttons");
		Sound<SoundEffectManager>(buttons);
		UIEndLevelHandler handler = buttons.AddComponent<UIEndLevelHandler>();
		GameObject clock = Prefab("Clock", screen);
		clock.AddComponent<UISpriteAnimation>();
		handler._time = Child<UILabel>(clock, "Time");
		handler._scarabs = Child<UILabel>(screen, "Scarabs");
		handler._score = Child<UILabel>(screen, "Score");
		Sound<SoundEffectManager>(handler._score.gameObject);
		GameObject icon = Prefab("ScarabIcon", screen);
		UIAtlas atlas = icon.AddComponent<UIAtlas>();
		// Eleven sprites, "Scarab00" to "Scarab10"; the "00" format pads the index to two digits.
		// J29 expects "Scarab05" on the end screen after one of two scarabs is collected.
		for (int i = 0; i < 11; i++) atlas.spriteList.Add(new UISpriteData { name = "Scarab" + i.ToString("00") });
		icon.AddComponent<UISprite>().atlas = atlas;
		handler._scarabAnimation = icon.AddComponent<UISpriteSteppedAnimation>();
		// Each pyramid has disabled alpha and scale tweens, a sound and a "Sparkles" particle
		// child. J29 checks that child is playing on all three pyramids.
		UISprite[] pyramids = new UISprite[3];
		for (int i = 0; i < 3; i++)
		{
			pyramids[i] = Child<UISprite>(screen, "Pyramid" + i);
			pyramids[i].gameObject.AddComponent<TweenAlpha>().enabled = false;
			pyramids[i].gameObject.AddComponent<TweenScale>().enabled = false;
			Sound<SoundEffectManager>(pyramids[i].gameObject);
			Child<ParticleSystem>(pyramids[i].gameObject, "Sparkles");
		}
		// Index 0 is the left pyramid, 1 the right and 2 the middle, so the creation order does
		// not match the screen order.
		handler._pyramidLeft = pyramids[0];
		handler._pyramidRight = pyramids[1];
		handler._pyramidMiddle = pyramids[2];
		GameObject highscore = handler._highscore = Prefab("Highscore", screen);
		highscore.AddComponent<UILabel>();
		highscore.AddComponent<TweenScale>().enabled = false;
		highscore.AddComponent<TweenColor>().enabled = false;
		Sound<SoundEffectManager>(highscore);
		Child<ParticleSystem>(highscore, "Sparkles");
		// Parenting comes before activation, so the handler starts as a child of the finished
		// screen.
		buttons.transform.parent = screen.transform;
		buttons.SetActive(true);
		// Each name must be a method of the end-level handler. The tests click these three by the
		// same names.
		Button(buttons, "FacebookShare", handler);
		Button(buttons, "GoToNextLevel", handler);
		Button(buttons, "RestartLevel", handler);
		return screen;
	}

	/// <summary>
	/// A level scene: managers, music, cameras, level areas, the scarabs, the level properties, the
	/// player, Madu with his chat bubble, the UI and what `levelObjects` adds.
	/// </summary>
	static void BuildLevel(Action levelObjects, params Vector3[] scarabs)
	{
		// The managers come first, so the later objects find them when they are activated.
		new GameObject("GameManager").AddComponent<GameManager>();
		Prefabs = Inactive("Prefabs");
		GameObject audio = new GameObject("Audio");
		audio.AddComponent<AudioSource>().clip = new AudioClip("theme", 30f);
		audio.AddComponent<SceneAudioManager>();
		// The camera is tagged so it can be found as the main camera. J41 later moves it to (3, 4,
		// -20) and expects the dust effect to follow its x and y.
		new GameObject("MainCamera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -20);
		GameObject areas = new GameObject("LevelAreas") { tag = "LevelAreas" };
		areas.AddComponent<TapGesture>();
		areas.AddComponent<ScaleGesture>();

		// Each position gets one trigger scarab. With no positions passed, the `params` array is
		// empty and the level has none.
		foreach (Vector3 position in scarabs)
		{
			GameObject scarab = new GameObject("Scarab");
			scarab.transform.position = position;
			scarab.AddComponent<SphereCollider>().isTrigger = true;
			Child<MeshRenderer>(scarab, "Mesh");
			Child<ParticleSystem>(scarab, "Glow");
			Sound<SoundEffectManager>(scarab);
			scarab.AddComponent<Scarab>();
		}
		GameObject level = Inactive("Level");
		LevelProperties properties = level.AddComponent<LevelProperties>();
		// J29's points and the time left on the end screen are both taken from these 100 seconds,
		// for example 100 - 30 elapsed = 70 seconds left.
		properties._targetTimeSeconds = 100f;
		properties._suggestedPowerups = new List<PowerupBarUI.Powerups>();
		level.SetActive(true);

		// The tag and the Player layer are set while the player is still inactive. The layer masks
		// in J33 and J41 select the player by that layer.
		_player = Inactive("Player");
		_player.tag = "Player";
		_player.layer = LayerMask.NameToLayer("Player");
		_player.AddComponent<Rigidbody>();
		_player.AddComponent<SphereCollider>();
		Child<MeshRenderer>(_player, "Body");
		_player.AddComponent<PlayerHitPoints>();
		_player.AddComponent<BandageManager>();
		SlingshotHandler slingshot = _player.AddComponent<SlingshotHandler>();
		slingshot._slingStartSound = Sound<SoundEffectPlayRandom>(Prefab("SlingSound", _player));
		// The random sling sound has a single clip to choose from.
		slingshot._slingStartSound._soundEffects = new List<AudioClip> { new AudioClip("sling", 0.5f) };
		slingshot._releaseSound = Sound<SoundEffectsManager>(Prefab("ReleaseSound", _player));
		_player.AddComponent<PanGesture>();
		_player.AddComponent<ShowPlayer>();
		_player.AddComponent<ActionManager>();
		_player.SetActive(true);
		MaduChat chat = new GameObject("Madu") { tag = "Madu" }.AddComponent<MaduChat>();
		chat._chatBubble = Prefab("Bubble", chat.gameObject);
		chat._chatLabel = Child<UILabel>(chat._chatBubble, "Text");

		// The UI is built before the caller's objects. This way `levelObjects` runs with the
		// player, Madu and the UI root already in the scene.
		BuildUI();
		levelObjects();
	}

	/// <summary>Plays a level as the level select does: it loads behind the loading screen, whose start button shows it.</summary>
	static void PlayLevel(Worlds world, Levels level, Action build)
	{
		// The scene is registered under the level's string name, which is what `LoadLevel` loads.
		// J29 registers "W01L06" the same way for the level that follows.
		LevelSequence.WorldLevel worldLevel = new LevelSequence.WorldLevel(world, level);
		EngineHost.RegisterScene(worldLevel.ToString(), build);
		new GameObject("GameManager").AddComponent<GameManager>();
		Prefabs = Inactive("Prefabs");
		BuildUI();
		// A negative ShowAdvertProbability is stored before the level loads.
		DataManager.Instance.GameSettings.Set("ShowAdvertProbability", -100);
		// The second argument of `LoadLevel` is false, and the test requires `LoadLevel` to return
		// true.
		Assert.True(LevelSequence.Instance.LoadLevel(worldLevel, false));
		StartLoadedLevel();
	}

	static void StartLoadedLevel()
	{
		UILoadingScreenHandler loading = Object.FindObjectOfType<UILoadingScreenHandler>();
		// The loop gives up after 200 frames and fails the test if the start button never shows.
		// After the click, two more frames let the level start.
		Assert.True(EngineHost.RunUntil(() => loading._startLevelButton.activeSelf, 200));
		Click(loading, "ShowNextLevel");
		EngineHost.RunFrames(2);
	}

	static string[] Texts(Component root)
	{
		// Collects the text of every `UILabel` under `root`, nested ones included. An empty array
		// means every pop-up has been destroyed.
		return Array.ConvertAll(root.GetComponentsInChildren<UILabel>(), l => l.text);
	}

	static string[] Messages()
	{
		// Gives one text per message handler in the scene, read from the first label beneath it.
		return Array.ConvertAll(Object.FindObjectsOfType<UIMessageHandler>(), m => m.GetComponentInChildren<UILabel>().text);
	}

	static string LabelOf<T>() where T : Component
	{
		// Reads the label on the same object as the first `T` found. `Label<T>` puts both
		// components on one object so that this lookup succeeds.
		return Object.FindObjectOfType<T>().GetComponent<UILabel>().text;
	}

	static void Label<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.AddComponent<UILabel>();
		// The label comes before `T`, so it is already on the object when `T` is added.
		go.AddComponent<T>();
	}

	/// <summary>The challenge UI with its +/- time pop-ups, which fade and go.</summary>
	static C04UIController ChallengeUI()
	{
		// Both prefabs get a text child with a 1 s alpha fade and a time-difference handler. J30
		// checks the pop-ups are gone 1.5 s later.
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

	static Collider Bandage()
	{
		// The end is on the Bandages layer, which the cart's `_layer` mask and the layer checks in
		// J33 respond to.
		GameObject end = new GameObject("BandageEnd") { layer = LayerMask.NameToLayer("Bandages") };
		// `_destroyOnHit` is off, and J30 reuses one such collider for three hits in a row.
		end.AddComponent<HitObject>()._destroyOnHit = false;
		return end.AddComponent<SphereCollider>();
	}

	static C04EnemyHandler Enemy(EnemyAchievementsHandler.Enemies kind, GameObject parent = null)
	{
		// The enemy stays inactive until it has its parent, its kind and both kill effects. Each
		// effect is a particle system with its own sound.
		GameObject go = Inactive(kind.ToString());
		// With no parent, the enemy stands alone, as the free snake and scorpion in J30 do.
		if (parent != null) go.transform.parent = parent.transform;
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

	internal static TutorialSequenceHandler Sequence(params TutorialStepHandler[] steps)
	{
		GameObject go = Inactive("Tutorial");
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.AddComponent<OnTrigger>();
		TutorialSequenceHandler sequence = go.AddComponent<TutorialSequenceHandler>();
		sequence._tutorialSteps = new List<TutorialStepHandler>(steps);
		go.SetActive(true);
		return sequence;
	}

	internal static TutorialStepHandler Step(GameObject trigger = null, GameObject glowing = null, GameObject uiMarker = null, UIButton button = null)
	{
		// Turns an optional object into a one-element list, or an empty list when it is null. No
		// step list is ever null.
		Func<GameObject, List<GameObject>> list = go => new List<GameObject>(go != null ? new[] { go } : new GameObject[0]);
		TutorialStepHandler step = new GameObject("Step").AddComponent<TutorialStepHandler>();
		step._tutorialTriggers = list(trigger);
		step._tutorialObjects = list(glowing);
		step._tutorialUIMarkers = list(uiMarker);
		// The chained assignment leaves both fields pointing to one and the same empty list, so
		// adding to one adds to the other.
		step._tutorialButtons = step._tutorialEnemies = list(null);
		step._tutorialMarkers = new List<UIRoot>();
		step._tutorialUIButton = button;
		return step;
	}

	/// <summary>An inactive area holding `T` that the player activates by walking in.</summary>
	static T Area<T>(string name) where T : ActivatableObject
	{
		// The area is left inactive. Callers assign the fields of `T` and then activate it
		// themselves, as J32 does for both areas.
		GameObject go = Inactive(name);
		go.AddComponent<BoxCollider>().isTrigger = true;
		T activatable = go.AddComponent<T>();
		go.AddComponent<ActivateByTrigger>();
		return activatable;
	}

	static Rigidbody Body(string name)
	{
		Rigidbody body = new GameObject(name).AddComponent<Rigidbody>();
		body.gameObject.AddComponent<BoxCollider>();
		// The body stays kinematic until game code releases it. J32 detects that floors and
		// boulders fall by `isKinematic` turning false.
		body.isKinematic = true;
		return body;
	}

	static void AddEndPlatform()
	{
		GameObject go = Inactive("EndPlatform");
		// The platform sits at (20, 0, 0) with its end point one unit up. J29 moves the player to
		// (19, 1, 0) before touching it.
		go.transform.position = new Vector3(20, 0, 0);
		go.AddComponent<BoxCollider>().isTrigger = true;
		Prefab("EndPoint", go).transform.localPosition = new Vector3(0, 1, 0);
		foreach (string name in new[] { "EndEffectSmoke", "EndEffectGlitters", "FinishEffectGlitters", "FinishEffectSmoke" })
		{
			Child<ParticleSystem>(go, name).duration = 1f;
		}
		Child<Light>(go, "Light");
		Sound<SoundEffectManager>(go);
		// `_isActivated` is set on the still inactive platform, so the platform counts as
		// activated from the start.
		go.AddComponent<EndPlatform>()._isActivated = true;
		go.SetActive(true);
	}
	#endregion

	[Fact]
	public void J29_EndPlatformCompletesTheLevelScoresStarsUnlocksAndShowsTheEndScreen()
	{
		TestWorld.Reset();
		PlayGameServices.authenticate();
		// Achievements are loaded after the sign-in call, so J29 can later find ThePerfectPyramid1
		// in the list.
		DataManager.Instance.Achievements.Load(DataProcessType.CloudOnly);
		WorldsDataManager worlds = DataManager.Instance.Worlds;
		// Levels one to five of Temple are unlocked, and levels one to four get three stars. Level
		// five is left for the test to play.
		for (Levels l = Levels.LevelOne; l <= Levels.LevelFive; l++)
		{
			worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(Worlds.Temple, l));
			if (l < Levels.LevelFive) worlds.UpdateStars(new LevelSequence.WorldLevel(Worlds.Temple, l), WorldsDataManager.LevelStars.ThreeStars);
		}
		PlayLevel(Worlds.Temple, Levels.LevelFive, () => BuildLevel(AddEndPlatform, Vector3.zero, new Vector3(5, 0, 0)));
		EndPlatform platform = Object.FindObjectOfType<EndPlatform>();
		LevelSequence.WorldLevel current = GameManager.Instance.LevelSequence.CurrentLevel;

		// One of two scarabs, then the end platform
		Touch(Object.FindObjectsOfType<Scarab>()[0]);
		EngineHost.RunFrames(60);
		Assert.Equal(1, Level.ScarabsCollected);
		_player.transform.position = new Vector3(19, 1, 0);
		Touch(platform);
		Assert.True(Level.IsLevelCompleted);
		int elapsed = Level.TimeElapsed;
		// Worked example: with 30 seconds elapsed, the points are 1000 + (100 - 30) * 200 = 15000.
		int points = 1000 + (100 - elapsed) * 200;
		Assert.Equal(points, Level.TotalPoints);
		Assert.Equal(3, Level.StarsObtained());

		UIEndLevelHandler screen = null;
		// Allows up to 1000 frames of 0.05 s for the end screen handler to appear, and keeps it in
		// `screen` for the checks that follow.
		Assert.True(EngineHost.RunUntil(() => (screen = Object.FindObjectOfType<UIEndLevelHandler>()) != null, 1000, 0.05f));
		Assert.False(_player.GetComponentInChildren<MeshRenderer>().enabled);
		Assert.True(worlds.IsLevelUnlocked(new LevelSequence.WorldLevel(Worlds.Temple, Levels.LevelSix)));
		// The one scarab collected ends up in the inventory as a single Scarab item.
		Assert.Equal(1, DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab));

		// The count-up, the pyramids and the new highscore; the fifth three-star level of the world
		EngineHost.RunFrames(200);
		Assert.Equal(points, worlds.GetHighscore(current));
		Assert.Equal(WorldsDataManager.LevelStars.ThreeStars, worlds.GetStars(current));
		AchievementsManager.AchievementData pyramid = DataManager.Instance.Achievements.AchievementsDataList.Find(a => a.Achievement == AchievementsManager.Achievement.ThePerfectPyramid1);
		Assert.Equal(AchievementsManager.AchievementState.Unclaimed, pyramid.State);
		Assert.Equal(points.ToString(), screen._score.text);
		Assert.Equal("1/2", screen._scarabs.text);
		Assert.Equal("Scarab05", screen._scarabAnimation.GetComponent<UISprite>().spriteName);
		// The time left is shown as minutes and two-digit seconds. For example, 70 seconds left
		// gives "1:10".
		TimeSpan left = TimeSpan.FromSeconds(100 - elapsed);
		Assert.Equal(string.Format("{0}:{1:00}", left.Minutes, left.Seconds), screen._time.text);
		Assert.Equal(points.ToString(), screen._highscore.GetComponent<UILabel>().text);
		Assert.True(Array.TrueForAll(new[] { screen._pyramidLeft, screen._pyramidRight, screen._pyramidMiddle }, p => p.GetComponentInChildren<ParticleSystem>().isPlaying));

		// Share on Facebook signs in first; then the next level loads
		Click(screen, "FacebookShare");
		Assert.True(FB.IsLoggedIn);
		// The next scene is registered just before the click, under the name of Temple level six.
		EngineHost.RegisterScene("W01L06", () => new GameObject("Level six"));
		Click(screen, "GoToNextLevel");
		StartLoadedLevel();
		Assert.NotNull(GameObject.Find("Level six"));
	}

	[Fact]
	public void J29_NextOnTheLastLevelOfTheGameGoesToTheWorldMap()
	{
		TestWorld.Reset();
		// Only RockyCaves level fifteen is unlocked. Its scene has no scarabs, just the end
		// platform.
		DataManager.Instance.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel(Worlds.RockyCaves, Levels.LevelFifteen));
		PlayLevel(Worlds.RockyCaves, Levels.LevelFifteen, () => BuildLevel(AddEndPlatform));
		EngineHost.RegisterScene("MainMenu", () => new GameObject("Menu"));
		// Finished yesterday too, then twice today: the streak grows once and is kept
		GameSettingsDataManager settings = DataManager.Instance.GameSettings;
		// `(DateTime.Today - DateTime.MinValue).Days` is today's day number, and minus one is
		// yesterday's. A count of 2 becomes 3 on today's first finish and stays 3 on the second.
		settings.Set("AchievementFamiliarFaceDate", (DateTime.Today - DateTime.MinValue).Days - 1);
		settings.Set("AchievementFamiliarFaceCount", 2);
		UIEndLevelHandler screen = null;
		// The second pass restarts the level through the end screen and loads the same registered
		// scene again. The count is then checked once more.
		for (int i = 0; i < 2; i++)
		{
			// The first pass plays the level that is already loaded, so only later passes click
			// "RestartLevel".
			if (i > 0)
			{
				Click(screen, "RestartLevel");
				StartLoadedLevel();
			}
			Touch(Object.FindObjectOfType<EndPlatform>());
			Assert.True(EngineHost.RunUntil(() => (screen = Object.FindObjectOfType<UIEndLevelHandler>()) != null, 1000, 0.05f));
			Assert.Equal(3, settings.Get("AchievementFamiliarFaceCount", 0));
		}
		// The last level has no next level here, so the only scene that can appear is the
		// registered "MainMenu", which creates "Menu".
		Click(screen, "GoToNextLevel");
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("Menu") != null, 100));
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
			// The hole stays inactive until both enemies are its children and the seed is set.
			GameObject hole = Inactive("Hole");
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
		// The "Stage 1" message is already up as soon as the scene is built.
		Assert.Contains("Stage 1", Messages());

		// A snake takes two bandage hits and gives two seconds; a scorpion takes three
		C04EnemyHandler snake = Enemy(EnemyAchievementsHandler.Enemies.Snake);
		Collider bandage = Bandage();
		Hit(snake, bandage);
		Assert.Equal(0, challenge.KilledSnakes);
		Hit(snake, bandage);
		Assert.Equal(1, challenge.KilledSnakes);
		Assert.False(snake.gameObject.activeSelf);
		Assert.True(snake._snakeKilled.GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal("1", LabelOf<C04SnakesKilledUI>());
		// After the +2 pop-up, the time left is 32.
		Assert.Equal(32, challenge.RemainingTime);
		Hit(Enemy(EnemyAchievementsHandler.Enemies.Scorpion), bandage);
		// The scorpion's -3 takes the time from 32 to 29.
		Assert.Equal("29", LabelOf<C04TimeLeftUI>());
		Assert.Equal(new[] { "+2", "-3" }, Texts(ui));
		// 30 frames of 0.05 s are 1.5 s. That is longer than the pop-ups' 1 s fade, so they are
		// gone, and the time left drops from 29 to 28.
		EngineHost.RunFrames(30, 0.05f);
		Assert.Empty(Texts(ui));
		Assert.Equal(28, challenge.RemainingTime);

		// Stage 2 at twenty seconds respawns faster; at zero the spawners stop and the map loads
		Assert.True(EngineHost.RunUntil(() => Array.IndexOf(Messages(), "Stage 2") >= 0, 600, 0.05f));
		Assert.Equal(20, Level.TimeElapsed);
		Assert.Equal(1, spawner.MinRespawnTime);
		Assert.True(EngineHost.RunUntil(() => challenge.RemainingTime == 0, 600, 0.05f));
		// The spawner's object is inactive once the time is up.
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
			// Nine scarabs sit three units apart on the wheel. The next checks expect eight of
			// them to be shown at the start.
			for (int i = 0; i < 9; i++)
			{
				GameObject go = Prefab("Scarab" + i, wheel.gameObject);
				go.transform.position = new Vector3(i * 3, 0, 0);
				go.AddComponent<SphereCollider>().isTrigger = true;
				Child<MeshRenderer>(go, "Mesh");
				Child<ParticleSystem>(go, "Glow");
				Sound<SoundEffectManager>(go);
				scarabs.Add(go.AddComponent<C05Scarab>());
			}
			GameObject manager = Inactive("Challenge");
			challenge = manager.AddComponent<C05ChallengeManager>();
			challenge._wheel = wheel;
			manager.SetActive(true);
		});
		// Counts the scarabs that are both not collected and visible through their mesh.
		Func<int> shown = () => scarabs.FindAll(c => !c.IsCollected && c.GetComponentInChildren<MeshRenderer>().enabled).Count;
		Assert.Equal(8, shown());
		// The wheel's speed is expected to lie between 5 and 14.
		Assert.InRange(challenge._wheel._speed, 5, 14);

		// The player takes a scarab: two seconds more, and the one hidden scarab comes back
		C05Scarab taken = scarabs.Find(c => !c.IsCollected);
		// The player is moved onto the scarab before the touch. One frame then lets the hidden
		// scarab come back.
		_player.transform.position = taken.transform.position;
		Touch(taken);
		EngineHost.RunFrames(1);
		Assert.False(taken.GetComponentInChildren<MeshRenderer>().enabled);
		Assert.Equal(8, shown());
		Assert.Equal("1", LabelOf<C05ScarabsCollected>());
		Assert.Equal(32, challenge.RemainingTime);

		GameObject trap = new GameObject("Trap");
		// `_timeDecrease` is negative, and the time left goes from 32 to 27, which is 32 + (-5).
		trap.AddComponent<C05TrapHandler>()._timeDecrease = -5;
		Hit(trap.transform, _player.collider);
		Assert.Equal("27", LabelOf<C05TimeLeftUI>());
		Assert.Equal(new[] { "+2", "-5" }, Texts(ui));

		Assert.True(EngineHost.RunUntil(() => challenge.RemainingTime == 0, 600, 0.05f));
		// Once the time is up, no scarab is shown.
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
			Child<MeshRenderer>(pole, "Mesh");
			marker = Inactive("Marker");
			tutorialButton = new GameObject("PauseButton").AddComponent<UIButton>();
			other = new GameObject("DetachButton").AddComponent<UIButton>();
			GameObject popUp = Inactive("PopUp");
			ActivatableUI ui = popUp.AddComponent<ActivatableUI>();
			ui._uiElementToActivate = ActivatableUI.UIElement.Tutorial;
			ui._tutorialToShow = UITutorialHandler.Tutorial.Slingshot;
			ui._pause = true;
			popUp.SetActive(true);
			// The next tutorial is built first, so the first one can point to it. The first has
			// three steps: reach a spot, shoot a glowing pole, press a button.
			next = Sequence(Step(trigger: nextSpot));
			first = Sequence(Step(trigger: spot, uiMarker: marker), Step(glowing: pole), Step(button: tutorialButton));
			first._nextTutorial = next;
			first._activatables.Add(ui);
			first._onTutorialFinished = () => finished = true;
		});

		// Walk in: the first step marks a spot to reach
		Touch(first);
		Assert.True(marker.activeSelf);
		// The spot is touched through the trigger component found on it.
		Touch(spot.GetComponent<TutorialTrigger>());
		EngineHost.RunFrames(1);
		// Unity's `==` treats a destroyed object as null, which is how the test sees that the
		// spot's object was removed.
		Assert.True(spot == null);
		Assert.False(marker.activeSelf);

		// A glowing pole to shoot a bandage at
		GlowingEffect glow = pole.GetComponent<GlowingEffect>();
		Assert.True(glow.enabled);
		Hit(pole.transform, Bandage());
		Assert.False(glow.enabled);

		// Only the tutorial's button can be pressed
		Assert.False(other.isEnabled);
		Assert.True(tutorialButton.isEnabled);
		tutorialButton.SendMessage("OnClick");
		Assert.True(other.isEnabled);
		Assert.True(finished);
		// Finishing the sequence runs the callback, initialises the next tutorial and adds a
		// trigger to its spot.
		Assert.True(next.IsInitialized);
		Assert.NotNull(nextSpot.GetComponent<TutorialTrigger>());

		// The pop-up pauses the game until it is closed
		UITutorialHandler tutorial = Object.FindObjectOfType<UITutorialHandler>();
		Assert.Equal("Slingshot_00", tutorial._sprite.spriteName);
		Assert.Equal("Slingshot", tutorial._sprite.GetComponent<UISpriteAnimation>().namePrefix);
		// A time scale of 0 freezes game time while the pop-up is open. Closing it restores 1, and
		// the pop-up then destroys itself.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(EngineHost.RunUntil(() => tutorial._closeButton.activeSelf, 120));
		Click(tutorial, "CloseTutorial");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(EngineHost.RunUntil(() => tutorial == null, 60));
	}

	[Fact]
	public void J32_Level15LampKillsTheChameleonFloorsFallAndTheFinalSectionCollapses()
	{
		TestWorld.Reset();
		EnemyHitPoints chameleon = null;
		GameObject lamp = null, ceilingChameleon = null;
		AnimatedActivatableObject door = null;
		L15ActivatableFloorFall floorFall = null;
		L15FinalSection finalSection = null;
		BuildLevel(() =>
		{
			GameObject boss = Inactive("Chameleon");
			// The chameleon is on the Enemies layer and has two hit points, so two lamp hits kill
			// it.
			boss.layer = LayerMask.NameToLayer("Enemies");
			boss.AddComponent<SphereCollider>();
			chameleon = boss.AddComponent<EnemyHitPoints>();
			chameleon._startingHitPoints = 2;
			boss.SetActive(true);
			// The Animator is added before the door's `AnimatedActivatableObject`.
			door = new GameObject("Door").AddComponent<Animator>().gameObject.AddComponent<AnimatedActivatableObject>();
			lamp = Inactive("Lamp");
			lamp.AddComponent<SphereCollider>();
			lamp.AddComponent<HingeJoint>();
			lamp.AddComponent<OnCollider>();
			HitOtherOnCollide hit = lamp.AddComponent<HitOtherOnCollide>();
			hit._enemyToHit = chameleon;
			// Each lamp hit takes one hit point from the chameleon.
			hit.amount = 1;
			L15ChameleonDropLampOnDeath drop = lamp.AddComponent<L15ChameleonDropLampOnDeath>();
			drop._enemyHitPoints = chameleon;
			drop._doorsToOpen = new List<AnimatedActivatableObject> { door };
			lamp.SetActive(true);
			ceilingChameleon = Body("CeilingChameleon").gameObject;
			ceilingChameleon.AddComponent<OnCollider>();
			// The ceiling chameleon starts as a kinematic body and falls once the player hits it.
			ceilingChameleon.AddComponent<L15ChamelonFall>();

			floorFall = Area<L15ActivatableFloorFall>("FloorFall");
			// Two kinematic floors and one falling platform whose slab is tagged
			// "FallingPlatforms". The area is activated only after all of them are set.
			floorFall._fallingFloors = new List<Transform> { Body("Floor0").transform, Body("Floor1").transform };
			GameObject platform = new GameObject("FallingPlatform");
			Child<MeshRenderer>(platform, "Slab").tag = "FallingPlatforms";
			floorFall._fallingPlatforms = new List<FallingPlatform> { platform.AddComponent<FallingPlatform>() };
			floorFall.gameObject.SetActive(true);

			finalSection = Area<L15FinalSection>("FinalSection");
			finalSection._fallingBoulders = new List<Rigidbody> { Body("Boulder") };
			finalSection._lights = new List<Light> { new GameObject("Torch").AddComponent<Light>() };
			// The torch starts white, and J32 later expects its red channel to fade below 0.1.
			finalSection._lights[0].color = Color.white;
			GameObject well = new GameObject("GravityWell");
			well.AddComponent<BoxCollider>().isTrigger = true;
			Child<ParticleSystem>(well, "Swirl");
			Sound<SoundEffectsManager>(well);
			// The gravity well has its own trigger, a swirl effect and a sound.
			finalSection._gravityWell = well.AddComponent<GravityWell>();
			finalSection.gameObject.SetActive(true);
		});

		// The swinging lamp hits the chameleon twice: it dies, the lamp drops and the door opens
		Hit(lamp.transform, chameleon.collider);
		Assert.True(chameleon.IsAlive);
		Hit(lamp.transform, chameleon.collider);
		Assert.False(chameleon.IsAlive);
		Assert.True(door.IsActivated);
		// `Destroy` takes effect at the end of the frame, so one frame must run before the hinge
		// joint is gone.
		EngineHost.RunFrames(1);
		Assert.True(lamp.GetComponent<HingeJoint>() == null);

		// The chameleon on the ceiling falls on the player
		Hit(ceilingChameleon.transform, _player.collider);
		Assert.False(ceilingChameleon.rigidbody.isKinematic);
		Assert.Contains("Ouch!!", Messages());

		// The floors give way one after another, then fall for good and go
		Touch(floorFall);
		Assert.False(floorFall._fallingPlatforms[0]._respawn);
		List<Transform> floors = floorFall._fallingFloors;
		// 90 frames of 0.1 s are 9 s, by which time both floors must be dynamic. A further 12 s
		// must see both destroyed.
		EngineHost.RunFrames(90, 0.1f);
		Assert.True(floors.TrueForAll(f => !f.rigidbody.isKinematic));
		EngineHost.RunFrames(120, 0.1f);
		Assert.True(floors.TrueForAll(f => f == null));

		// The final section: boulders fall, the gravity well starts and the lights fade out
		Touch(finalSection);
		Assert.False(finalSection._fallingBoulders[0].isKinematic);
		Assert.True(finalSection._gravityWell.IsActivated);
		EngineHost.RunFrames(60);
		// After 60 frames, the torch's red channel must be below 0.1.
		Assert.True(finalSection._lights[0].color.r < 0.1f);
	}

	[Fact]
	public void J33_SceneMusicAndSoundEffectsPlayAtTheStoredVolumesAndTheMusicChanges()
	{
		TestWorld.Reset();
		// The volumes are stored before the scene is built, and the music then plays at the stored
		// 0.4.
		DataManager.Instance.GameSettings.Set("MusicVolume", 0.4f);
		DataManager.Instance.GameSettings.Set("SoundsVolume", 0.5f);
		SoundEffectPlayOnCollide thud = null;
		SoundEffectPlayRandomOnCollide clank = null;
		ChangeBackgroundMusic cave = null;
		AudioClip caveTheme = new AudioClip("cave", 40f);
		BuildLevel(() =>
		{
			thud = Sound<SoundEffectPlayOnCollide>(new GameObject("Crate"));
			// The mask has only the Player layer's bit, so a bandage end on the Bandages layer
			// makes no sound.
			thud._collideWith = 1 << LayerMask.NameToLayer("Player");
			GameObject chain = new GameObject("Chain");
			// The chain gets a silent audio source before its random-sound component is added.
			chain.AddComponent<AudioSource>().playOnAwake = false;
			clank = chain.AddComponent<SoundEffectPlayRandomOnCollide>();
			clank._soundEffects = new List<AudioClip> { new AudioClip("clank1", 0.3f), new AudioClip("clank2", 0.3f) };
			GameObject entrance = Inactive("CaveEntrance");
			cave = entrance.AddComponent<ChangeBackgroundMusic>();
			cave._audioClip = caveTheme;
			entrance.SetActive(true);
		});
		SceneAudioManager manager = Object.FindObjectOfType<SceneAudioManager>();
		AudioSource music = manager.audio;
		Assert.True(music.isPlaying);
		Assert.Equal(0.4f, music.volume);

		// Sound effects play on a hit from the right layer, at the sounds volume, and follow its changes
		Hit(thud, Bandage());
		Assert.False(thud.IsPlaying);
		Hit(thud, _player.collider);
		Hit(clank, _player.collider);
		Assert.True(thud.IsPlaying && clank.IsPlaying);
		Assert.Contains(clank.AudioSource.clip, clank._soundEffects);
		Assert.Equal(0.5f, thud.AudioSource.volume);
		// Changing the manager's volume also changes effect sources that already exist. The clank
		// plays at 0.2 right after the change.
		manager.SoundEffectsVolume = 0.2f;
		Assert.Equal(0.2f, clank.AudioSource.volume);

		// Entering the cave fades the music over to the cave's theme
		Touch(cave);
		// The clip is swapped to the cave theme within 120 frames, while the volume is low (below
		// 0.2).
		Assert.True(EngineHost.RunUntil(() => music.clip == caveTheme, 120));
		Assert.True(music.volume < 0.2f);
		EngineHost.RunFrames(60);
		// The music changer has destroyed itself 60 frames after the swap.
		Assert.True(cave == null);
		Assert.True(music.isPlaying);
		// After the fade-in, the volume is back near the stored 0.4.
		Assert.InRange(music.volume, 0.4f, 0.45f);
		// Only the cave theme's loop goes on: it plays out, then rests before it plays again
		Assert.True(EngineHost.RunUntil(() => !music.isPlaying, 500, 0.1f));
	}

	[Fact]
	public void J41_SceneryHelpersAnimateSpawnPointAndFollowWhenThePlayerComes()
	{
		TestWorld.Reset();
		AnimateObject gate = null;
		HelpingArrow arrow = null;
		RandomSpawnObject spawner = null;
		LevelWideEffect dust = null;
		Rotate wheel = null;
		DrawRope rope = null;
		BuildLevel(() =>
		{
			// A gate that opens, swaps effects and lights and creaks; with no fade type its wall stays
			GameObject go = Inactive("Gate");
			go.AddComponent<BoxCollider>().isTrigger = true;
			go.AddComponent<Animator>();
			gate = go.AddComponent<AnimateObject>();
			gate._animations = new List<string> { "Open" };
			gate._meshesToFadeOut = new List<Renderer> { Child<MeshRenderer>(go, "Wall") };
			gate._stopEffects = new List<ParticleSystem> { Child<ParticleSystem>(go, "Dust") };
			gate._startEffects = new List<ParticleSystem> { Child<ParticleSystem>(go, "Sparks") };
			gate._turnOffLights = new List<Light> { Child<Light>(go, "Torch") };
			gate._turnOnLights = new List<Light> { Child<Light>(go, "Glow") };
			gate._turnOnLights[0].enabled = false;
			gate._playSfx = new List<SoundEffectManager> { Sound<SoundEffectManager>(Prefab("Creak", go)) };
			gate._stopSfx = new List<SoundEffectManager>();
			gate._fadeSpeed = 4f;
			go.AddComponent<AnimateObjectOnTriggerEnter>();
			go.SetActive(true);
			// The dust is started after activation so the test can see the gate stop it.
			gate._stopEffects[0].Play();

			GameObject area = Inactive("ArrowArea");
			area.AddComponent<BoxCollider>().size = new Vector3(10, 10, 10);
			arrow = area.AddComponent<HelpingArrow>();
			arrow._showFor = 1 << LayerMask.NameToLayer("Player");
			arrow._arrowEffect = Child<ParticleSystem>(area, "Shine");
			arrow._arrowLight = Child<Light>(area, "Light");
			arrow._animator = area.AddComponent<Animator>();
			arrow._arrow = Prefab("Arrow", area).transform;
			// A single arrow position turned 90 degrees about z. The test checks the arrow ends up
			// at about 90 degrees.
			arrow._arrowPositions = new List<Vector3> { new Vector3(0, 0, 90) };
			area.SetActive(true);

			spawner = new GameObject("Spawner").AddComponent<RandomSpawnObject>();
			spawner.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			// Two spawn choices with equal weights of 50.
			spawner._spawn = new List<RandomSpawnObject.Spawn>
			{
				new RandomSpawnObject.Spawn { spawnObject = Prefab("Mummy"), weight = 50 },
				new RandomSpawnObject.Spawn { spawnObject = Prefab("Snake"), weight = 50 },
			};

			GameObject level = Inactive("LevelSettings");
			// The level has fog, and `ReEnable` sits on the same object as the ambient.
			level.AddComponent<LevelAmbient>()._hasFog = true;
			level.AddComponent<ReEnable>();
			dust = level.AddComponent<LevelWideEffect>();
			dust._sceneEffect = Child<ParticleSystem>(level, "Dust");
			level.SetActive(true);
			wheel = new GameObject("Wheel").AddComponent<Rotate>();
			wheel._rotation = Rotate.Rotation.Up;
			// The wheel turns 90 degrees per second about its up axis. After `Time.time` seconds
			// its y angle is about `Time.time * 90`.
			wheel._speed = 90f;
			GameObject rigging = Inactive("Rope");
			rigging.AddComponent<LineRenderer>();
			rope = rigging.AddComponent<DrawRope>();
			rope._point1 = wheel.transform;
			// The rope runs from the wheel to the player. Its second point must match the player's
			// position after the player moves.
			rope._point2 = _player.transform;
			rigging.SetActive(true);
		});
		// ReEnable runs the ambient's OnEnable again once the scene has started
		Physics.gravity = Vector3.zero;
		EngineHost.RunFrames(1);
		Assert.Equal(new Vector3(0, -22, 0), Physics.gravity);
		Assert.True(RenderSettings.fog);

		// The player walks through the gate, the arrow area and the spawner (whose draw lands near the top of its range)
		UnityEngine.Random.seed = 12;
		Touch(gate);
		Touch(arrow);
		Touch(spawner);
		Assert.True(gate.GetComponent<Animator>().GetBool("Open"));
		Assert.False(gate._stopEffects[0].isPlaying);
		Assert.True(gate._startEffects[0].isPlaying);
		Assert.False(gate._turnOffLights[0].enabled);
		Assert.True(gate._turnOnLights[0].enabled);
		Assert.True(gate._playSfx[0].IsPlaying);
		Assert.True(arrow._arrowLight.enabled && arrow._arrowEffect.isPlaying && arrow._animator.GetBool("ShowArrow"));
		Assert.InRange(arrow._arrow.localEulerAngles.z, 89.9f, 90.1f);
		// Exactly one transform other than the spawner itself must be under it: a single clone of
		// one of the two prefabs.
		Transform spawned = Assert.Single(spawner.GetComponentsInChildren<Transform>(), t => t != spawner.transform);
		Assert.Contains(spawned.name, new[] { "Mummy(Clone)", "Snake(Clone)" });
		// The spawner's trigger is turned off after it spawns, so it spawns only once.
		Assert.False(spawner.collider.enabled);

		// A second on: the wall is as it was, the wheel turned, the rope and the dust followed
		GameManager.Instance.MainGameCamera.transform.position = new Vector3(3, 4, -20);
		_player.transform.position = new Vector3(40, 0, 2);
		Touch(arrow, "OnTriggerExit");
		EngineHost.RunFrames(60);
		Material wall = gate._meshesToFadeOut[0].materials[0];
		// The gate has no fade type set, so its wall keeps the "Diffuse" shader.
		Assert.Equal("Diffuse", wall.shader.name);
		Assert.InRange(wheel.transform.eulerAngles.y, Time.time * 90f - 0.1f, Time.time * 90f + 0.1f);
		Assert.Equal(_player.transform.position, rope.GetComponent<LineRenderer>().GetPosition(1));
		Assert.Equal(new Vector3(3, 4, 2), dust._sceneEffect.transform.position);
		Assert.True(dust._sceneEffect.isPlaying);

		// The arrow goes out once the player has left it
		EngineHost.RunFrames(300);
		Assert.False(arrow._arrowLight.enabled || arrow._animator.GetBool("ShowArrow"));
	}

	/// <summary>A respawning cart that bandages roll; fadeBody fades its glass (already transparent) and its body.</summary>
	static Cart AddCart(bool fadeBody)
	{
		GameObject go = Inactive("Cart");
		AnimateObject animate = go.AddComponent<AnimateObject>();
		GameObject body = Prefab("Body", go);
		body.AddComponent<Rigidbody>();
		body.AddComponent<BoxCollider>();
		body.AddComponent<OnCollider>();
		// The fade list starts empty. With `fadeBody` false it stays empty, which is the bare cart
		// case.
		animate._meshesToFadeOut = new List<Renderer>();
		if (fadeBody)
		{
			animate._meshesToFadeOut.Add(Child<MeshRenderer>(body, "Glass"));
			// The glass gets the transparent shader before the cart starts. After the respawn it
			// must still have it, while the body is back on "Diffuse".
			animate._meshesToFadeOut[0].materials = new[] { new Material(Shader.Find("Mobile/Transparent/Diffuse Set Alpha")) };
			animate._meshesToFadeOut.Add(body.AddComponent<MeshRenderer>());
		}
		// Play and stop share one list instance, so the one rolling sound is started when the cart
		// rolls and stopped when it halts.
		animate._playSfx = animate._stopSfx = new List<SoundEffectManager> { Sound<SoundEffectManager>(Prefab("Rolling", go), 5f) };
		animate._waitBeforeFadeStart = 0.1f;
		animate._fadeSpeed = 5f;
		Cart cart = go.AddComponent<Cart>();
		// The mask holds the Bandages layer's bit, and the ends made by `Bandage()` are on that
		// layer.
		cart._layer = 1 << LayerMask.NameToLayer("Bandages");
		cart._cart = body;
		cart._wheel = Prefab("Wheel", go);
		// The wheel starts kinematic, and it becomes dynamic when the cart starts rolling.
		cart._wheel.AddComponent<Rigidbody>().isKinematic = true;
		cart._respawn = true;
		// The cart is set to respawn after 1 s.
		cart._respawnTimer = 1f;
		go.SetActive(true);
		return cart;
	}

	[Fact]
	public void J41_CartRollsWhenABandageHitsItStopsDetachesAndRespawns()
	{
		TestWorld.Reset();
		Cart cart = null;
		BuildLevel(() => cart = AddCart(true));
		AnimateObject animate = cart.GetComponent<AnimateObject>();
		Rigidbody wheel = cart._wheel.rigidbody;
		Vector3 start = cart._cart.transform.position;
		SlingshotHandler slingshot = _player.GetComponent<SlingshotHandler>();

		// A bandage lands on the cart: it rolls, and the player cannot slingshot meanwhile
		GameObject bandage = new GameObject("Bandage");
		bandage.AddComponent<Bandage>();
		Collider end = Bandage();
		// The end is parented to an object carrying `Bandage`. The test later expects that object
		// to be destroyed when the cart stops.
		end.transform.parent = bandage.transform;
		Hit(cart._cart.transform, end);
		Assert.True(cart.IsMoving);
		Assert.False(wheel.isKinematic);
		// The slingshot is blocked while the cart moves and allowed again once it stops.
		Assert.False(slingshot.AllowSlingshot);
		Assert.True(animate._playSfx[0].IsPlaying);

		// The engine's physics: it speeds up, then runs out
		wheel.velocity = new Vector3(3, 0, 0);
		EngineHost.RunFrames(2);
		cart._cart.transform.position += new Vector3(8, 0, 0);
		wheel.velocity = new Vector3(0.2f, 0, 0);
		EngineHost.RunFrames(2);
		Assert.False(cart.IsMoving);
		Assert.True(wheel.isKinematic && cart._cart.rigidbody.isKinematic);
		Assert.False(animate._playSfx[0].IsPlaying);
		Assert.True(slingshot.AllowSlingshot);
		// By the time the cart stops, the bandage object is destroyed.
		Assert.True(bandage == null);

		// It fades out, comes back where it started and fades in, ready to roll again
		Assert.True(EngineHost.RunUntil(() => !cart._cart.rigidbody.isKinematic, 300));
		Assert.Equal(start, cart._cart.transform.position);
		Assert.Equal("Diffuse", cart._cart.renderer.materials[0].shader.name);
		Assert.Equal("Mobile/Transparent/Diffuse Set Alpha", animate._meshesToFadeOut[0].materials[0].shader.name);

		// A cart with nothing to fade comes back too
		Cart bare = AddCart(false);
		Hit(bare._cart.transform, Bandage());
		// Velocity one and then zero make the bare cart roll and stop, as in the first cart's
		// case.
		bare._wheel.rigidbody.velocity = Vector3.one;
		EngineHost.RunFrames(2);
		bare._wheel.rigidbody.velocity = Vector3.zero;
		EngineHost.RunFrames(2);
		Assert.True(EngineHost.RunUntil(() => !bare._cart.rigidbody.isKinematic, 300));
	}
}
