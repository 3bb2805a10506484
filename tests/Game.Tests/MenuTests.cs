// Jobs J05-J10, J20, J34, J39: main menu, play button, world and level select, level loading,
// settings screen, social share, graphics quality and the debug screens.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestWorld;
using Object = UnityEngine.Object;
using Worlds = LevelSequence.Worlds;
using Levels = LevelSequence.Levels;
using WorldLevel = LevelSequence.WorldLevel;
using Items = InventoryDataManager.Items;

public class MenuTests
{
	/// <summary>
	/// Static handles to the scene's graphics-sensitive objects. BuildScene overwrites them on
	/// every call, so they always point at the most recently built scene; J10 and J34 read them to
	/// see what the graphics setting turned on or off.
	/// </summary>
	static Light _torch;
	static GameObject _pillar, _sky;

	#region Scene building
	/// <summary>A fresh menu scene: GameManager, audio, UI camera and the UIController with its prefabs.</summary>
	internal static UIController BuildMenu()
	{
		// The world is reset before anything is created, so every object made below belongs to
		// this test's scene and not to one left by an earlier test.
		TestWorld.Reset();
		// The GameManager is created directly here. BootToMenu instead boots one with _keepManager
		// set and lets it load the menu scene; both paths end in BuildScene.
		new GameObject("GameManager").AddComponent<GameManager>();
		return BuildScene();
	}

	// What the menu scene holds (the kept GameManager comes from the boot scene).
	static UIController BuildScene()
	{
		// SceneAudioManager sits on the same object as the AudioSource. J10 reads the music volume
		// back through audio.audio.volume, which only works if the two stay together.
		Add<AudioSource>("Audio").gameObject.AddComponent<SceneAudioManager>();
		Add<Camera>("UICamera", "MainUICamera");
		// The player and Madu stand in the menu as in the game's MainMenu scene.
		new GameObject("Phero").tag = "Player";
		new GameObject("Madu").tag = "Madu";
		// J34 expects the low-graphics DirectionalLight clone to take exactly this red, so the
		// colour here is the value that assertion compares against.
		new GameObject("Ambient").AddComponent<LevelAmbient>()._sceneAmbientColor = Color.red;
		// J10 and J34 expect this light to be disabled whenever the graphics setting is low and
		// enabled again when it is high.
		_torch = new GameObject("Torch").AddComponent<Light>();
		_pillar = new GameObject("Pillar");
		_pillar.AddComponent<SpriteRenderer>();
		// The dust is a child of the pillar. J34 hides the pillar under low graphics and then
		// checks the dust's maxParticles once graphics are high again.
		Child<ParticleSystem>(_pillar, "Dust");
		// The sky reads its own instance of the shared "Background" material.
		_sky = new GameObject("Sky");
		// The cast to Shader picks Material's Shader constructor rather than its copy constructor.
		// The name carries the " (Instance)" suffix that Unity gives instanced materials. J34
		// expects this sky to stay active under low graphics.
		_sky.AddComponent<SpriteRenderer>().material = new Material((Shader)null) { name = "Background (Instance)" };
		Prefabs = Inactive("Prefabs");

		GameObject root = new GameObject("UI Root");
		// The root stays inactive while the prefab fields are assigned. A component added to an
		// inactive object gets no Awake or OnEnable until activation, so UIController's start-up
		// code runs only once every prefab below is set.
		root.SetActive(false);
		UIController ui = root.AddComponent<UIController>();
		ui._dialogBoxPrefab = DialogPrefab();
		ui._activityIndicatorPrefab = Prefab("ActivityIndicator");
		ui._messagePrefab = MessagePrefab(0f);
		ui._loadingScreenPrefab = LoadingScreenPrefab();
		ui._settingsPrefab = SettingsPrefab();
		// Activating the root is what starts UIController. Moving this above the assignments would
		// start it with null prefab fields.
		root.SetActive(true);
		return ui;
	}

	/// <summary>
	/// The method is found by its string name when the event fires. A renamed or misspelled handler
	/// is therefore not caught when the code compiles.
	/// </summary>
	static EventDelegate Call(MonoBehaviour target, string method)
	{
		return new EventDelegate(target, method);
	}

	static GameObject LoadingScreenPrefab()
	{
		GameObject screen = Prefab("LoadingScreen");
		UILoadingScreenHandler loading = screen.AddComponent<UILoadingScreenHandler>();
		// The first hint has no world or level range. The second covers Temple levels one to
		// fifteen. J09 expects the ranged hint for Temple level five, and the plain one for
		// RockyCaves level two and for a loading screen opened without a level.
		loading._hints = new List<UILoadingScreenHandler.Hints>
		{
			new UILoadingScreenHandler.Hints { hint = "Swing on!" },
			new UILoadingScreenHandler.Hints { hint = "Mind the spikes", fromWorld = Worlds.Temple, fromLevel = Levels.LevelOne, toWorld = Worlds.Temple, toLevel = Levels.LevelFifteen },
		};
		loading._titleText = Child<UILabel>(screen, "Title");
		loading._hintText = Child<UILabel>(screen, "Hint");
		loading._loadingText = Prefab("LoadingText", screen);
		loading._hourGlass = Prefab("HourGlass", screen);
		loading._startLevelButton = Child<UIButton>(screen, "StartButton").gameObject;
		// J09 presses this StartButton and expects the registered W01L05 scene to load. Loading
		// finishing alone does not switch the scene.
		loading._startLevelButton.GetComponent<UIButton>().onClick.Add(Call(loading, "ShowNextLevel"));
		loading._madu = Prefab("MaduBackdrop");
		return screen;
	}

	/// <summary>
	/// Builds an on/off switch from a prefab with a caption, an "On" label and an "Off" label.
	/// GetComponent&lt;UISlider&gt; is used without a check, so the object Prefab returns must
	/// carry a UISlider. NGUI runs onChange delegates in the order they were added: CheckOnOff
	/// updates the labels first, then the named settings handler runs.
	/// </summary>
	static UIOnOff Toggle(GameObject parent, string name, UISettingsController settings, string method)
	{
		GameObject go = Prefab(name, parent);
		Child<UILabel>(go, "Caption");
		UIOnOff toggle = go.AddComponent<UIOnOff>();
		toggle._on = Child<UILabel>(go, "On");
		toggle._off = Child<UILabel>(go, "Off");
		go.GetComponent<UISlider>().onChange.Add(Call(toggle, "CheckOnOff"));
		go.GetComponent<UISlider>().onChange.Add(Call(settings, method));
		return toggle;
	}

	static GameObject SettingsPrefab()
	{
		GameObject screen = Prefab("Settings");
		Sound(screen);
		UISettingsController settings = screen.AddComponent<UISettingsController>();
		settings._graphicsSlider = Toggle(screen, "Graphics", settings, "SetGraphicsValue");
		settings._gameServicesSlider = Toggle(screen, "GoogleSignIn", settings, "SetGameServiceSignInValue");
		settings._facebookSignInSlider = Toggle(screen, "Facebook", settings, "SetFacebookSignInValue");
		settings._maduChatSlider = Toggle(screen, "MaduChat", settings, "SetMaduChatValue");
		// The volume controls are plain UISliders, not UIOnOff switches. J10 sets them through
		// lowercase value, but sets the switches through Value.
		settings._soundsVoumeSlider = Child<UISlider>(screen, "Sounds");
		settings._soundsVoumeSlider.onChange.Add(Call(settings, "SetSoundVolume"));
		settings._musicVolumeSlider = Child<UISlider>(screen, "Music");
		settings._musicVolumeSlider.onChange.Add(Call(settings, "SetMusicVolume"));
		Child<UIButton>(screen, "CreditsButton").onClick.Add(Call(settings, "OnCreditsPressed"));
		Child<UIButton>(screen, "CloseButton").onClick.Add(Call(settings, "CloseSettings"));

		// The credits screen is a separate prefab kept on the settings controller. J10 expects
		// CreditsButton to create a UICreditsHandler, and its CloseButton to destroy it within 60
		// frames.
		settings._creditsPrefab = Prefab("Credits");
		Sound(settings._creditsPrefab);
		UICreditsHandler credits = settings._creditsPrefab.AddComponent<UICreditsHandler>();
		Child<UIButton>(settings._creditsPrefab, "CloseButton").onClick.Add(Call(credits, "Close"));
		return screen;
	}

	/// <summary>The main menu object (inactive, to be activated by the test): world map, click sound, achievements badge, backdrops.</summary>
	static MainMenuUI MainMenu()
	{
		GameObject menu = new GameObject("MainMenu");
		// The menu stays inactive so that MainMenuUI's enable logic waits until a test has added
		// its buttons or stored its data. J05, for example, unlocks RockyCaves before activating
		// the menu.
		menu.SetActive(false);
		MainMenuUI ui = menu.AddComponent<MainMenuUI>();
		ui._worldMap = Child(menu, "WorldMap");
		ui._buttonClick = Sound(Prefab("Click", menu));
		ui._achievementsButton = Child<TweenColor>(menu, "AchievementsButton");
		// The badge starts disabled. J05 expects it enabled, showing the count "1", after a single
		// achievement increment.
		ui._achievementsButton.enabled = false;
		Child<UILabel>(ui._achievementsButton.gameObject, "Count");
		// Only two backdrops exist. J05 and J07 expect just the RockyCave clone once that world is
		// reached, and no Temple clone.
		MainMenuPrefabLoader backdrops = menu.AddComponent<MainMenuPrefabLoader>();
		backdrops._temple = Prefab("TempleBackdrop");
		backdrops._rockyCave = Prefab("RockyCaveBackdrop");
		return ui;
	}

	static UIButton Button(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		Sound(go);
		return go.AddComponent<UIButton>();
	}

	static void Click(Component target)
	{
		// SendMessage calls OnClick on every component of the object, the way NGUI delivers a
		// click. With the default options Unity reports an error if no component has OnClick. The
		// extra frame lets coroutines or deferred work started by the handler take a step.
		target.SendMessage("OnClick");
		EngineHost.RunFrames(1);
	}
	#endregion

	#region Dialogs
	static UIDialogBoxHandler OpenDialog()
	{
		// A handler counts as open when its first child is active, so a closed dialog whose object
		// still exists is skipped. With none open, FindLast returns null. A handler with no
		// children would make GetChild(0) throw.
		return Array.FindLast(Object.FindObjectsOfType<UIDialogBoxHandler>(), d => d.transform.GetChild(0).gameObject.activeSelf);
	}

	static string DialogText()
	{
		UIDialogBoxHandler dialog = OpenDialog();
		// Returns null when no dialog is open, so text comparisons fail as assertions instead of
		// throwing.
		return dialog == null ? null : dialog.transform.Find("BodyText").GetComponent<UILabel>().text;
	}

	/// <summary>Presses a button of the open dialog and runs the frames until it has gone.</summary>
	static void Press(string button)
	{
		// Press needs an open dialog. With none open, dialog is null and the loop below throws.
		UIDialogBoxHandler dialog = OpenDialog();
		foreach (UIButton b in dialog.GetComponentsInChildren<UIButton>())
		{
			// Every button with the exact name is clicked. Dialogs with one button use "OKOnly",
			// not "OK".
			if (b.name == button)
			{
				b.SendMessage("OnClick");
			}
		}
		// Unity's overloaded == makes a destroyed object compare equal to null, so this waits up
		// to 60 frames for the dialog to be destroyed. The result is not checked, so later
		// assertions are what show a dialog that stayed open.
		EngineHost.RunUntil(() => dialog == null, 60);
	}

	static bool Busy()
	{
		// Instantiate appends "(Clone)" to the prefab's name. GameObject.Find only sees active
		// objects, so a hidden indicator does not count as busy.
		return GameObject.Find("ActivityIndicator(Clone)") != null;
	}
	#endregion

	[Fact]
	public void J05_MainMenuShowsWorldMapFurthestBackdropAndAchievementsBadge()
	{
		BuildMenu();
		PlayGameServices.authenticate();
		DataManager.Instance.Init(null);
		// One increment is what makes the badge count read "1" below.
		DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.Spiked);
		// Unlocking RockyCaves level one makes caves the furthest world, so only its backdrop
		// should appear when the menu activates.
		DataManager.Instance.Worlds.UnlockWorldLevel(new WorldLevel(Worlds.RockyCaves, Levels.LevelOne));

		MainMenuUI menu = MainMenu();
		menu.gameObject.SetActive(true);
		Assert.NotNull(GameObject.Find("RockyCaveBackdrop(Clone)"));
		Assert.Null(GameObject.Find("TempleBackdrop(Clone)"));
		Assert.False(menu._worldMap.activeSelf);
		Assert.True(menu._achievementsButton.enabled);
		Assert.Equal("1", menu._achievementsButton.GetComponentInChildren<UILabel>().text);

		menu.ShowWorldMap();
		Assert.True(menu._worldMap.activeSelf);
		menu.HideWorldMap();
		Assert.False(menu._worldMap.activeSelf);

		// Back from a level, the menu opens on the world map.
		menu.gameObject.SetActive(false);
		// CurrentMenu is changed while the menu is inactive. Reactivating runs the enable logic
		// again, and it is expected to open straight onto the world map.
		GameManager.Instance.CurrentMenu = GameManager.MenuLoader.WorldMap;
		menu.gameObject.SetActive(true);
		Assert.True(menu._worldMap.activeSelf);
	}

	static PlayButton PlayButtonOn(MainMenuUI menu)
	{
		UIButton button = Button(menu.gameObject, "Play");
		PlayButton play = button.gameObject.AddComponent<PlayButton>();
		menu.gameObject.SetActive(true);
		// Play is expected to start disabled on activation and become enabled within five frames;
		// the helper fails if either does not happen.
		Assert.False(button.isEnabled);
		Assert.True(EngineHost.RunUntil(() => button.isEnabled, 5));
		return play;
	}

	[Fact]
	public void J06_PlayOffersGoogleSignInThenShowsTheWorldMap()
	{
		BuildMenu();
		MainMenuUI menu = MainMenu();
		Click(PlayButtonOn(menu));
		// With no stored choice, Play asks about sign-in first, and the world map stays hidden
		// until the dialog is answered.
		Assert.StartsWith("Do you want to connect to Google Play Game Services?", DialogText());
		Assert.False(menu._worldMap.activeSelf);

		Press("OK");
		Assert.True(WaitUntil(() => menu._worldMap.activeSelf));
		Assert.True(SignInManager.Instance.GoogleGameService.IsSignedIn);
		Assert.True(DataManager.Instance.GameSettings.Get("GoogleGameAuthAccepted", false));
		Assert.Equal(GameManager.MenuLoader.WorldMap, GameManager.Instance.CurrentMenu);
		Assert.False(Busy());
	}

	[Fact]
	public void J06_DecliningSignInIsSavedAndNotAskedAgain()
	{
		BuildMenu();
		MainMenuUI menu = MainMenu();
		PlayButton play = PlayButtonOn(menu);
		Click(play);
		Press("Cancel");
		Assert.True(EngineHost.RunUntil(() => menu._worldMap.activeSelf, 10));
		Assert.False(SignInManager.Instance.GoogleGameService.IsSignedIn);
		// The decline is read through a new GameSettingsDataManager, the same way J10 checks saved
		// values, so an in-memory flag alone would not pass.
		Assert.True(new GameSettingsDataManager().Get("GoogleGameAuthDeclined", false));

		menu.HideWorldMap();
		Click(play);
		// With the decline stored, a second Play opens no dialog and goes straight to the map.
		Assert.Null(OpenDialog());
		Assert.True(menu._worldMap.activeSelf);
	}

	static WorldSelect WorldButton(GameObject map, Worlds world)
	{
		UIButton button = Button(map, world.ToString());
		button.gameObject.AddComponent<UISprite>();
		button.gameObject.AddComponent<TweenColor>().enabled = false;
		WorldSelect select = button.gameObject.AddComponent<WorldSelect>();
		select._world = world;
		select._available = true;
		select._label = Child<UILabel>(button.gameObject, "Label");
		select._lock = Child<UISprite>(button.gameObject, "Lock");
		// Each call adds another TweenAlpha to the same map object. Temple and caves therefore
		// each hold a different component.
		select._tweenWorldMapAlpha = map.AddComponent<TweenAlpha>();
		select._tweenWorldMapAlpha.enabled = false;
		select._tweenInnerMapAlpha = Child<TweenAlpha>(map, world + "Levels");
		// The inner level map starts inactive. J07 expects clicking an open world to activate it
		// and enable its tween.
		select._tweenInnerMapAlpha.gameObject.SetActive(false);
		return select;
	}

	[Fact]
	public void J07_WorldSelectBuysTheNextWorldWithScarabsAndRefusesWhenShort()
	{
		BuildMenu();
		MainMenuUI menu = MainMenu();
		GameObject map = menu._worldMap;
		WorldSelect temple = WorldButton(map, Worlds.Temple);
		WorldSelect caves = WorldButton(map, Worlds.RockyCaves);
		WorldShow cavesShow = Child<UISprite>(map, "CavesPicture").gameObject.AddComponent<WorldShow>();
		cavesShow._world = Worlds.RockyCaves;
		menu.gameObject.SetActive(true);
		map.SetActive(true);

		// Temple opens by itself; the caves stay shut until the last temple level is reached.
		Assert.True(temple.GetComponent<UIButton>().isEnabled);
		Assert.False(temple._lock.gameObject.activeSelf);
		Assert.False(caves.GetComponent<UIButton>().isEnabled);
		Assert.Equal(cavesShow._disabledColor, cavesShow.GetComponent<UISprite>().color);
		// Reaching Temple level fifteen makes the caves purchasable: the button becomes enabled
		// but the lock still shows. RefreshButton is called because the state changed after the
		// button was set up.
		DataManager.Instance.Worlds.UnlockWorldLevel(new WorldLevel(Worlds.Temple, Levels.LevelFifteen));
		caves.RefreshButton();
		Assert.True(caves.GetComponent<UIButton>().isEnabled);
		Assert.True(caves._lock.gameObject.activeSelf);

		// The harmless mistake: too few scarabs.
		DataManager.Instance.Inventory.SetItemGained(Items.Scarab, 100);
		Click(caves);
		Assert.Equal("160 scarabs are required to unlock this world.", DialogText());
		Press("OK");
		Assert.Equal("You do not have enough scarabs to unlock this world.", DialogText());
		Press("OKOnly");
		Assert.False(DataManager.Instance.Worlds.IsWorldUnlocked(Worlds.RockyCaves));
		Assert.Equal(100, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));

		// A second 100 brings the total to 200. Buying at 160 leaves 200 − 160 = 40, as asserted
		// below.
		DataManager.Instance.Inventory.SetItemGained(Items.Scarab, 100);
		Click(caves);
		Press("OK");
		Assert.Null(OpenDialog());
		Assert.True(DataManager.Instance.Worlds.IsWorldUnlocked(Worlds.RockyCaves));
		Assert.Equal(40, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));
		Assert.False(caves._lock.gameObject.activeSelf);
		Assert.NotNull(GameObject.Find("RockyCaveBackdrop(Clone)"));
		Assert.Null(GameObject.Find("TempleBackdrop(Clone)"));

		// An open world shows its levels.
		Click(caves);
		Assert.True(caves._tweenInnerMapAlpha.gameObject.activeSelf);
		Assert.True(caves._tweenInnerMapAlpha.enabled);
	}

	static LevelSelect LevelButton(GameObject map, Levels level)
	{
		GameObject go = new GameObject(level.ToString());
		// The button is built inactive and activated at the end, so LevelSelect sees every field
		// when its enable logic runs. Every button made here belongs to Temple.
		go.SetActive(false);
		go.transform.parent = map.transform;
		go.AddComponent<UIButton>();
		LevelSelect select = go.AddComponent<LevelSelect>();
		select._world = Worlds.Temple;
		select._level = level;
		select._pyramidLeft = Child<UISprite>(go, "Left");
		select._pyramidMiddle = Child<UISprite>(go, "Middle");
		select._pyramidRight = Child<UISprite>(go, "Right");
		select._levelLabel = Child<UILabel>(go, "Label").gameObject;
		select._scarab = Prefab("Scarab", go);
		// The price object starts hidden. It is expected to show only on the level right after the
		// highest unlocked one.
		select._scarab.SetActive(false);
		Child<UILabel>(select._scarab, "Cost");
		select._lock = Child<UISprite>(go, "Lock");
		Child<TweenColor>(go, "Glow");
		go.SetActive(true);
		return select;
	}

	[Fact]
	public void J08_LevelSelectShowsStarsBuysTheNextLevelAndPlaysAnOpenOne()
	{
		BuildMenu();
		GameObject map = new GameObject("TempleLevels");
		DataManager.Instance.Worlds.UnlockWorldLevel(new WorldLevel(Worlds.Temple, Levels.LevelOne));
		DataManager.Instance.Worlds.UpdateStars(new WorldLevel(Worlds.Temple, Levels.LevelOne), WorldsDataManager.LevelStars.TwoStars);
		LevelSelect one = LevelButton(map, Levels.LevelOne);
		LevelSelect two = LevelButton(map, Levels.LevelTwo);
		LevelSelect three = LevelButton(map, Levels.LevelThree);
		GameObject backButton = Prefab("Back", map);
		backButton.SetActive(false);
		LevelSelectBackButton back = backButton.AddComponent<LevelSelectBackButton>();
		back._buttonClickSound = Sound(backButton);
		backButton.SetActive(true);

		// Two stars are expected to leave the left and right pyramids white and the middle one
		// tinted.
		Assert.Equal(Color.white, one._pyramidLeft.color);
		Assert.Equal(Color.white, one._pyramidRight.color);
		Assert.NotEqual(Color.white, one._pyramidMiddle.color);
		Assert.True(one._levelLabel.activeSelf);
		Assert.True(two._scarab.activeSelf);
		Assert.Equal("20", two._scarab.GetComponentInChildren<UILabel>().text);
		Assert.False(three._scarab.activeSelf);

		// 25 scarabs against level two's price of 20 leaves 25 − 20 = 5.
		DataManager.Instance.Inventory.SetItemGained(Items.Scarab, 25);
		Click(two);
		Assert.Equal("Do you want to unlock Level 2 for 20 scarabs?", DialogText());
		Press("OK");
		Assert.True(DataManager.Instance.Worlds.IsLevelUnlocked(new WorldLevel(Worlds.Temple, Levels.LevelTwo)));
		Assert.Equal(5, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));
		Assert.True(two._levelLabel.activeSelf);
		Assert.False(two._lock.gameObject.activeSelf);
		Assert.True(three._scarab.activeSelf);

		Click(three);
		Press("OK");
		// With 5 scarabs left, confirming level three is refused and a second dialog reports the
		// shortfall.
		Assert.Equal("You need 25 Scarabs more to unlock the level.", DialogText());
		Press("Cancel");

		Click(one);
		// Clicking an open level sets the current level, whose string form follows the same
		// pattern as the scene name registered in J09, and opens the loading screen.
		Assert.Equal("W01L01", LevelSequence.Instance.CurrentLevel.ToString());
		Assert.NotNull(Object.FindObjectOfType<UILoadingScreenHandler>());
		Click(back);
		// Back is a child of the map, and clicking it is expected to hide the whole map.
		Assert.False(map.activeSelf);
	}

	[Fact]
	public void J09_LoadingScreenShowsHintPlaysTheAdvertAfterTheMapAndStartsTheLoadedLevel()
	{
		BuildMenu();
		AdvertManager.Instance.Init();
		GameManager.Instance.ShowAdvertPostWorldMap = true;
		// The flag and probability are set before loading. After the load the flag is expected to
		// be cleared and the probability reset to 0.
		DataManager.Instance.GameSettings.Set("ShowAdvertProbability", 40);
		// Loading the scene named W01L05 builds a LevelFive object, which the final assertion
		// looks for.
		EngineHost.RegisterScene("W01L05", () => new GameObject("LevelFive"));

		LevelSequence.Instance.LoadLevel(Worlds.Temple, Levels.LevelFive, true);
		UILoadingScreenHandler screen = Object.FindObjectOfType<UILoadingScreenHandler>();
		// The expected title contains double spaces around the dash and a zero-padded level
		// number; the comparison is exact.
		Assert.Equal("The Great Pyramid  -  Level  05", screen._titleText.text);
		Assert.Equal("Mind the spikes", screen._hintText.text);
		Assert.False(screen._startLevelButton.activeSelf);

		Assert.True(EngineHost.RunUntil(() => screen._startLevelButton.activeSelf, 120));
		Assert.False(screen._hourGlass.activeSelf);
		Assert.False(GameManager.Instance.ShowAdvertPostWorldMap);
		Assert.Equal(0, DataManager.Instance.GameSettings.Get("ShowAdvertProbability", -1));
		// Once the start button shows, the level is still not the loaded scene; only pressing
		// Start switches to it.
		Assert.NotEqual("W01L05", Application.loadedLevelName);

		Click(screen._startLevelButton.GetComponent<UIButton>());
		EngineHost.RunFrames(1);
		Assert.Equal("W01L05", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("LevelFive"));
	}

	[Fact]
	public void J09_OfflineLoadRaisesTheAdvertChanceAndStillOffersStart()
	{
		BuildMenu();
		// With no network reachable, the load is expected to leave the advert probability at 20 in
		// a freshly reset world.
		EngineHost.InternetReachabilityOverride = NetworkReachability.NotReachable;
		LevelSequence.Instance.LoadLevel(Worlds.RockyCaves, Levels.LevelTwo, false);
		UILoadingScreenHandler screen = Object.FindObjectOfType<UILoadingScreenHandler>();
		Assert.Equal("Swing on!", screen._hintText.text);
		Assert.True(EngineHost.RunUntil(() => screen._startLevelButton.activeSelf, 120));
		Assert.Equal(20, DataManager.Instance.GameSettings.Get("ShowAdvertProbability", 0));
	}

	[Fact]
	public void J09_LoadingScreenWithoutALevelSequenceStillShowsItsHint()
	{
		BuildMenu();
		// The loading screen is opened without LoadLevel, so no level range applies and the
		// unranged hint is expected.
		GameManager.Instance.UIContoller.ShowLoadingScreen(true, false, true, null);
		Assert.Equal("Swing on!", Object.FindObjectOfType<UILoadingScreenHandler>()._hintText.text);
	}

	/// <summary>Boots through the kept GameManager into the menu scene, as the game starts.</summary>
	static GraphicsQuality BootToMenu(bool highGraphics = true)
	{
		TestWorld.Reset();
		// The setting is saved before the boot object exists, so GraphicsQuality finds it when it
		// starts.
		DataManager.Instance.GameSettings.Set("GraphicsQuality", highGraphics);
		DataManager.Instance.GameSettings.Save();
		UIController ui = null;
		// Loading "MainMenu" builds the menu scene and captures its UIController, which lets the
		// wait below know the scene has arrived.
		EngineHost.RegisterScene("MainMenu", () => ui = BuildScene());
		GameObject boot = new GameObject("Boot");
		// The boot object stays inactive until GameManager and GraphicsQuality are both
		// configured, for the same reason as the UI root in BuildScene.
		boot.SetActive(false);
		boot.AddComponent<GameManager>()._keepManager = true;
		GraphicsQuality graphics = boot.AddComponent<GraphicsQuality>();
		// This local holder is unrelated to TestWorld.Prefabs. It keeps the DirectionalLight
		// template inactive; J34 then finds an instantiated "DirectionalLight(Clone)".
		GameObject held = new GameObject("Prefabs");
		held.transform.parent = boot.transform;
		held.SetActive(false);
		graphics._directionalLight = new GameObject("DirectionalLight");
		graphics._directionalLight.transform.parent = held.transform;
		graphics._directionalLight.AddComponent<Light>();
		boot.SetActive(true);
		Assert.True(EngineHost.RunUntil(() => ui != null, 600));
		// One more frame after the scene arrives lets the new scene's objects finish starting.
		EngineHost.RunFrames(1);
		return graphics;
	}

	[Fact]
	public void J10_SettingsScreenChangesGraphicsSignInsMaduChatVolumesAndShowsCredits()
	{
		BootToMenu();
		Click(new GameObject("SettingsButton").AddComponent<SettingsButton>());
		UISettingsController settings = Object.FindObjectOfType<UISettingsController>();
		EngineHost.RunFrames(1);
		// Game services have never been signed into in this fresh world, so that switch starts
		// off; graphics were saved as high, so its On label shows.
		Assert.False(settings._gameServicesSlider.Value);
		Assert.True(settings._graphicsSlider._on.gameObject.activeSelf);

		// Setting Value runs the onChange chain wired in Toggle, which stores the setting and
		// turns the torch off.
		settings._graphicsSlider.Value = false;
		Assert.False(DataManager.Instance.GameSettings.Get("GraphicsQuality", true));
		Assert.False(_torch.enabled);

		settings._maduChatSlider.Value = false;
		Assert.False(DataManager.Instance.GameSettings.Get("ShowMaduChat", true));

		settings._soundsVoumeSlider.value = 0.25f;
		settings._musicVolumeSlider.value = 0.5f;
		SceneAudioManager audio = Object.FindObjectOfType<SceneAudioManager>();
		Assert.Equal(0.25f, audio.SoundEffectsVolume);
		Assert.Equal(0.5f, audio.audio.volume);

		// The Facebook login is expected to complete within two frames and leave no activity
		// indicator.
		settings._facebookSignInSlider.Value = true;
		EngineHost.RunFrames(2);
		Assert.True(FB.IsLoggedIn);
		Assert.False(Busy());
		settings._facebookSignInSlider.Value = false;
		Assert.False(FB.IsLoggedIn);

		// Turning game services on opens a sign-in dialog. Turning them off opens a sign-out
		// confirmation.
		settings._gameServicesSlider.Value = true;
		Press("OK");
		Assert.True(WaitUntil(() => SignInManager.Instance.GoogleGameService.IsSignedIn && !Busy()));
		Assert.True(DataManager.Instance.GameSettings.Get("GoogleGameAuthAccepted", false));
		settings._gameServicesSlider.Value = false;
		Assert.StartsWith("Are you sure you want to Sign Out", DialogText());
		Press("OK");
		Assert.False(SignInManager.Instance.GoogleGameService.IsSignedIn);

		Click(settings.transform.Find("CreditsButton").GetComponent<UIButton>());
		UICreditsHandler credits = Object.FindObjectOfType<UICreditsHandler>();
		Click(credits.transform.Find("CloseButton").GetComponent<UIButton>());
		Assert.True(EngineHost.RunUntil(() => credits == null, 60));

		Click(settings.transform.Find("CloseButton").GetComponent<UIButton>());
		Assert.True(EngineHost.RunUntil(() => settings == null, 60));
		// A new manager reads the stored settings: closing the screen is expected to have saved
		// the low graphics setting and the 0.5 music volume.
		GameSettingsDataManager saved = new GameSettingsDataManager();
		Assert.False(saved.Get("GraphicsQuality", true));
		Assert.Equal(0.5f, saved.Get("MusicVolume", 1f));
	}

	[Fact]
	public void J20_SocialShareSignsInToFacebookThenInvites()
	{
		BuildMenu();
		MainMenuUI menu = MainMenu();
		menu.gameObject.SetActive(true);
		menu.SocialShare();
		Assert.True(FB.IsLoggedIn);
		// The first share signs in and shows the indicator until it finishes. The second, already
		// signed in, shows none.
		Assert.True(EngineHost.RunUntil(() => !Busy(), 5));
		menu.SocialShare();
		Assert.False(Busy());
	}

	[Fact]
	public void J34_GraphicsQualityAppliesTheStoredSettingAndOffersToLowerItWhenSlow()
	{
		// Booting with low graphics is expected to disable the torch, hide the pillar, keep the
		// sky and tint the directional light clone with the ambient red.
		GraphicsQuality graphics = BootToMenu(false);
		Assert.False(_torch.enabled);
		Assert.False(_pillar.activeSelf);
		Assert.True(_sky.activeSelf);
		Assert.Equal(Color.red, GameObject.Find("DirectionalLight(Clone)").GetComponent<Light>().color);

		// Back to high, then two slow five-second windows bring the offer to lower it again.
		graphics.HighGraphics = true;
		Assert.True(_torch.enabled);
		// The pillar's dust, hidden with it, kept its cap and keeps it
		Assert.Equal(1000, _pillar.GetComponentInChildren<ParticleSystem>().maxParticles);
		// The third argument is passed along with the 80-frame limit while waiting for the
		// slow-performance dialog.
		Assert.True(EngineHost.RunUntil(() => OpenDialog() != null, 80, 0.2f));
		Assert.Null(GameObject.Find("DirectionalLight(Clone)"));
		Assert.StartsWith("Bungee Mummy is running slow?", DialogText());
		// Time stops while the offer is open. Pressing OK restores it, stores low graphics and
		// disables the torch again.
		Assert.Equal(0f, Time.timeScale);
		Press("OK");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(DataManager.Instance.GameSettings.Get("GraphicsQuality", true));
		Assert.False(_torch.enabled);
	}

	[Fact]
	public void J39_DebugScreensRunTheirButtons()
	{
		BuildMenu();
		new GameObject("Debug").AddComponent<DebugScene>();
		new GameObject("Achievements").AddComponent<TestAchievementsManager>();
		new GameObject("Adverts").AddComponent<TestAdverts>();
		new GameObject("NGUI").AddComponent<NGUITest>();
		new GameObject("OnClick").AddComponent<OnClickTest>().SendMessage("OnClick");
		EngineHost.RunFrames(1);
		// OnClickTest's click is expected to open a dialog whose body reads "Hello1".
		Assert.Equal("Hello1", DialogText());
		Press("OK");

		try
		{
			// Queued clicks match on-screen button labels exactly, so each string must stay as the
			// debug screens spell it.
			foreach (string button in new[] { "Give Scarabs", "Unlock All Level", "Sign In", "Add Money", "Is Signed in?", "Show Advert to gain scarabs" })
			{
				EngineHost.QueueGuiClick(button);
			}
			EngineHost.RunFrames(1);
			Assert.True(GameManager._giveScarabs);
			Assert.True(GameManager._unlockLevels);
			Assert.Equal(10000, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));
			Assert.True(WaitUntil(() => !SignInManager.Instance.IsProcessing));
			Assert.True(SignInManager.Instance.GoogleGameService.IsSignedIn);
			// Data is initialised again after the sign-in, before the achievement and metadata
			// buttons are pressed.
			DataManager.Instance.Init(null);
			foreach (string button in new[] { "Show Achievments", "Metadata", "Structured Metadata" })
			{
				EngineHost.QueueGuiClick(button);
			}
			EngineHost.RunFrames(1);
		}
		finally
		{
			// The two GameManager flags are static and outlive this test, so they are cleared even
			// if an assertion above fails.
			GameManager._giveScarabs = false;
			GameManager._unlockLevels = false;
		}

		EngineHost.QueueGuiClick("Loader");
		EngineHost.RunFrames(2);
		// The Loader button is expected to load the scene named "Loader" within two frames.
		Assert.Equal("Loader", Application.loadedLevelName);
	}
}
