// Jobs J22-J25, J27, J28, J40: damage, death and respawn, the save-me dialog, enemies, level
// objects, HUD counters, pause, the camera and touch input, in a level scene as the tests build it.
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;
using static TestWorld;
using Object = UnityEngine.Object;
using Items = InventoryDataManager.Items;

/// <summary>
/// Level tests build each scene in code, drive it by sending physics and UI messages directly, and
/// assert on the resulting state. The static fields below are reassigned by every build. xUnit runs
/// the facts of one class one after another, so the statics are never shared between tests running
/// at the same time.
/// </summary>
public class LevelTests
{
	/// <summary>
	/// The player made by the latest BuildScene. After a scene reload the old object is destroyed,
	/// and tests detect that by comparing it with null through Unity's equality.
	/// </summary>
	static GameObject _player;
	/// <summary>
	/// UI root controller of the latest build, holding the dialog, save-me, loading, settings,
	/// message and store prefabs set below.
	/// </summary>
	static UIController _ui;

	#region Scene building
	/// <summary>
	/// Adds a named UIButton child whose click calls `method` on `target` by name through an
	/// EventDelegate, plus a Label child. The names given here are the ones tests later pass to
	/// Click.
	/// </summary>
	static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method)
	{
		UIButton button = Child<UIButton>(parent, name);
		button.onClick.Add(new EventDelegate(target, method));
		Child<UILabel>(button.gameObject, "Label");
		return button;
	}

	/// <summary>
	/// Gives the object a UISprite on a fresh atlas of `count` sprites named Frame plus a two-digit
	/// index, so 11 gives Frame00 through Frame10. The HUD assertions on spriteName read these
	/// names.
	/// </summary>
	static UISprite Sprites(GameObject go, int count)
	{
		UIAtlas atlas = Prefab("Atlas").AddComponent<UIAtlas>();
		for (int i = 0; i < count; i++) atlas.spriteList.Add(new UISpriteData { name = "Frame" + i.ToString("00") });
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.atlas = atlas;
		return sprite;
	}

	/// <summary>
	/// A level scene: managers, cameras, level areas, the player, Madu, what `levelObjects` adds,
	/// the level properties and the UI with its HUD.
	/// </summary>
	static void BuildLevel(int lives = 3, float targetTime = -1f, int hitPoints = 1, Action levelObjects = null)
	{
		// The reset comes before building, so the scene starts from TestWorld's empty state and
		// not from the previous test's objects.
		TestWorld.Reset();
		BuildScene(lives, targetTime, hitPoints, levelObjects);
		// One frame after building gives the new components their start-up. Unity calls Start just
		// before an object's first Update.
		EngineHost.RunFrames(1);
	}

	static void BuildScene(int lives = 3, float targetTime = -1f, int hitPoints = 1, Action levelObjects = null)
	{
		new GameObject("GameManager").AddComponent<GameManager>();
		Add<AudioSource>("Audio").gameObject.AddComponent<SceneAudioManager>();
		// The holder is inactive, so templates parented under it (death, respawn and sparks
		// effects) take no part in the running scene. FindObjectsOfType also skips them, because
		// it returns only active objects.
		Prefabs = Inactive("Prefabs");
		GameObject uiCamera = new GameObject("UICamera") { tag = "MainUICamera" };
		uiCamera.AddComponent<Camera>();
		uiCamera.AddComponent<UICamera>();
		GameObject areas = new GameObject("LevelAreas") { tag = "LevelAreas" };
		areas.AddComponent<TapGesture>();
		areas.AddComponent<ScaleGesture>();
		// A ground box 1000 units wide and 10 deep reaches past every x position the tests use,
		// the farthest being 60.
		new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(1000, 1, 10);

		// The player is built inactive so that the Awake of each component added below runs only
		// at SetActive(true), after its fields are set. Unity defers Awake for components added to
		// an inactive object.
		_player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
		_player.SetActive(false);
		// J28 expects the camera at (0, 1, -80) from this start at zoom 80. J27 checks the player
		// is still here while the game is paused.
		_player.transform.position = new Vector3(0, 1, 0);
		_player.AddComponent<Rigidbody>();
		// Of the two sphere colliders, the plain one is added first, and the `collider` property
		// returns it, so Touch and Hit pass this one. J28 reads the radius of the trigger one.
		_player.AddComponent<SphereCollider>();
		_player.AddComponent<SphereCollider>().isTrigger = true;
		// This Body renderer is the one the death tests see switched off and then back on after
		// respawn.
		Child<MeshRenderer>(_player, "Body");
		PlayerHitPoints hp = _player.AddComponent<PlayerHitPoints>();
		hp._waitBeforeRestart = 2f;
		// The default of 1 hit point means a single spike or enemy hit brings the player to 0.
		hp._startingHitPoints = hitPoints;
		hp._killSound = Sound<SoundEffectPlayRandom>(Prefab("KillSound", _player));
		hp._killSound._soundEffects = new List<AudioClip> { new AudioClip("argh", 0.5f) };
		hp._playerDeathEffectPrefab = Child<ParticleSystem>(Prefabs, "DeathEffect");
		_player.AddComponent<BandageManager>();
		_player.AddComponent<ShowPlayer>();
		_player.AddComponent<ActionManager>();
		_player.SetActive(true);
		new GameObject("Madu") { tag = "Madu" }.AddComponent<MaduFollow>();
		GameObject cam = new GameObject("MainCamera") { tag = "MainCamera" };
		cam.AddComponent<CameraController>();

		// levelObjects runs before the level properties and the UI root are activated, so the
		// checkpoints and scarabs it creates already exist when those components wake. J22_J24,
		// the ninja test and J25 create their objects here.
		if (levelObjects != null) levelObjects();

		GameObject level = new GameObject("Level");
		// LevelProperties is set while inactive for the same Awake reason. J22 passes 0 lives so
		// that a death opens the save-me dialog, while J22_J24 relies on the default 3 becoming 2.
		level.SetActive(false);
		LevelProperties properties = level.AddComponent<LevelProperties>();
		properties._startLives = lives;
		properties._targetTimeSeconds = targetTime;
		properties._suggestedPowerups = new List<PowerupBarUI.Powerups>();
		level.SetActive(true);

		GameObject root = new GameObject("UI Root");
		// The UI root stays inactive until every prefab field and HUD child is in place, so
		// UIController and the HUD controllers wake with them set.
		root.SetActive(false);
		_ui = root.AddComponent<UIController>();
		_ui._dialogBoxPrefab = DialogPrefab(0.2f);
		_ui._saveMeScreenPrefab = SaveMePrefab();
		_ui._activityIndicatorPrefab = Prefab("ActivityIndicator");
		_ui._settingsPrefab = Prefab("Settings");
		_ui._messagePrefab = MessagePrefab();
		// Lives HUD: its Count label is the text J22_J24 reads after a death.
		GameObject livesHud = Prefab("Lives", root);
		Child<UILabel>(livesHud, "Count");
		livesHud.AddComponent<UILivesController>();
		GameObject scarabs = Prefab("Scarabs", root);
		Child<UILabel>(scarabs, "Count");
		// The scarab bar gets 11 frames, Frame00 to Frame10. J25 expects Frame05 once one of its
		// two scarabs is collected.
		Sprites(scarabs, 11);
		scarabs.AddComponent<UISpriteSteppedAnimation>();
		scarabs.AddComponent<UIScarabController>();
		_ui._loadingScreenPrefab = LoadingScreenPrefab();
		_ui._storePrefab = StorePrefab();
		root.SetActive(true);
	}

	static GameObject LoadingScreenPrefab()
	{
		// The loading screen's start button calls ShowNextLevel. StartLoadedLevel waits for that
		// button to become active and then clicks it.
		GameObject screen = Prefab("LoadingScreen");
		UILoadingScreenHandler loading = screen.AddComponent<UILoadingScreenHandler>();
		loading._hints = new List<UILoadingScreenHandler.Hints> { new UILoadingScreenHandler.Hints { hint = "Swing on!" } };
		loading._titleText = Child<UILabel>(screen, "Title");
		loading._hintText = Child<UILabel>(screen, "Hint");
		loading._loadingText = Prefab("LoadingText", screen);
		loading._hourGlass = Prefab("HourGlass", screen);
		loading._startLevelButton = Button(screen, "StartButton", loading, "ShowNextLevel").gameObject;
		loading._madu = Prefab("MaduBackdrop");
		return screen;
	}

	static GameObject StorePrefab()
	{
		// The store has four tab buttons, each wired to its own enable method on the handler. J27
		// checks only that a UIStoreHandler appears after the Store button is pressed.
		GameObject store = Prefab("Store");
		Sound<SoundEffectManager>(store);
		UIStoreHandler handler = store.AddComponent<UIStoreHandler>();
		handler._powerupsTab = Button(store, "Powerups", handler, "EnablePowerupsTab");
		handler._skinsTab = Button(store, "Skins", handler, "EnableSkinsTab");
		handler._bundlesTab = Button(store, "Bundles", handler, "EnableBundlesTab");
		handler._freeTab = Button(store, "Free", handler, "EnableFreeTab");
		return store;
	}

	/// <summary>Plays level W01L03 as the level select starts it: loading screen, then its start button.</summary>
	static void EnterLevel(Action levelObjects)
	{
		// One closure builds the scene directly now and is also registered as W01L03. Loading that
		// level, and each J27 restart, therefore rebuilds a fresh copy of the same scene,
		// including levelObjects.
		Action scene = () => BuildScene(levelObjects: levelObjects);
		TestWorld.Reset();
		scene();
		EngineHost.RunFrames(1);
		EngineHost.RegisterScene("W01L03", scene);
		EngineHost.InternetReachabilityOverride = NetworkReachability.NotReachable;
		// The Temple world's level three is loaded under the registered name W01L03, which
		// StartLoadedLevel asserts once the start button has been pressed.
		GameManager.Instance.LevelSequence.LoadLevel(new LevelSequence.WorldLevel(LevelSequence.Worlds.Temple, LevelSequence.Levels.LevelThree), false);
		StartLoadedLevel();
	}

	static void StartLoadedLevel()
	{
		// The handler is searched again on every call because the loading screen appears only
		// during the load, and a new one appears on each restart.
		Func<UILoadingScreenHandler> loading = () => Object.FindObjectOfType<UILoadingScreenHandler>();
		// RunUntil returns whether the condition held within the frame limit, here 300 frames, so
		// a loading screen that never offers its start button fails the test.
		Assert.True(EngineHost.RunUntil(() => loading() != null && loading()._startLevelButton.activeSelf, 300));
		Click(loading(), "StartButton");
		// Two frames after the click let the level switch happen before the loaded scene name is
		// checked.
		EngineHost.RunFrames(2);
		Assert.Equal("W01L03", Application.loadedLevelName);
	}

	static GameObject SaveMePrefab()
	{
		// Of the four buttons, only the advert one is kept in _saveMe, because J22 checks it is
		// disabled after one watched advert. The Cost label shows the scarab price of a revive.
		GameObject screen = Prefab("SaveMe");
		UISaveMeDialogHandler handler = screen.AddComponent<UISaveMeDialogHandler>();
		handler._scarabReviveCostLabel = Child<UILabel>(screen, "Cost");
		handler._saveMe = Button(screen, "WatchAdvert", handler, "WatchAdvert");
		Button(screen, "Scarabs", handler, "UseScarabs");
		Button(screen, "Elixir", handler, "UseElixirOfLife");
		Button(screen, "Restart", handler, "RestartLevel");
		return screen;
	}

	/// <summary>The body text of the dialog box open now, or null.</summary>
	static string DialogText()
	{
		// Returns the text of the open dialog's BodyText label, or null when no dialog is open or
		// it has no such label.
		UIDialogBoxHandler dialog = Object.FindObjectOfType<UIDialogBoxHandler>();
		if (dialog == null) return null;
		// Passing true makes inactive labels count as well.
		foreach (UILabel label in dialog.GetComponentsInChildren<UILabel>(true))
		{
			if (label.name == "BodyText") return label.text;
		}
		return null;
	}

	static Checkpoint AddCheckpoint(Vector3 position)
	{
		// The checkpoint is built inactive for the Awake reason, with a trigger box, sound,
		// effects and light in place before it wakes.
		GameObject go = new GameObject("Checkpoint");
		go.SetActive(false);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().isTrigger = true;
		Sound<SoundEffectManager>(go);
		// The spawn point sits 2 units above the checkpoint, so a checkpoint at the origin
		// respawns the player at (0, 2, 0), as J22_J24 asserts.
		Prefab("SpawnPoint", go).transform.localPosition = new Vector3(0, 2, 0);
		Child<ParticleSystem>(go, "ActivatedEffect");
		Child<ParticleSystem>(go, "SmokeEffect");
		Child<Light>(go, "Light");
		Checkpoint checkpoint = go.AddComponent<Checkpoint>();
		checkpoint._respawnEffectPrefab = Child<ParticleSystem>(Prefabs, "RespawnEffect").gameObject;
		// The respawn effect template lies under the inactive Prefabs holder, with a duration of 1
		// second.
		checkpoint._respawnEffectPrefab.GetComponent<ParticleSystem>().duration = 1f;
		go.SetActive(true);
		return checkpoint;
	}

	static HitObject Spikes()
	{
		// Spikes on the Traps layer hit through their trigger and are not destroyed by a hit, so
		// J22's die lambda can reuse the same spikes for every death.
		GameObject go = new GameObject("Spikes") { layer = LayerMask.NameToLayer("Traps") };
		go.AddComponent<BoxCollider>().isTrigger = true;
		HitObject hit = go.AddComponent<HitObject>();
		hit._baseOnTriggerCollider = true;
		hit._destroyOnHit = false;
		return hit;
	}

	static void Touch(Component trigger, string message = "OnTriggerEnter")
	{
		// SendMessage calls the named method on each component of the trigger's object and passes
		// the player's first collider, as physics would when the player enters, stays in or leaves
		// that trigger.
		trigger.gameObject.SendMessage(message, _player.collider);
	}

	static bool Respawned()
	{
		// Death makes the player's rigidbody kinematic (the ninja test expects that within 10
		// frames of the spikes), and a finished respawn clears it again. Tests poll this value to
		// wait for the return.
		return !_player.rigidbody.isKinematic;
	}
	#endregion

	[Fact]
	public void J22_WithoutLivesTheSaveMeDialogRevivesForScarabsElixirOrAdvertOrRestarts()
	{
		// With no lives left, each death opens the save-me dialog instead of respawning at once.
		BuildLevel(lives: 0);
		// The level stands as scene 0, which is loaded now; a reload builds this
		EngineHost.RegisterScene("W01L01", () => new GameObject("Reloaded"));
		// The player starts with 50 scarabs, enough for the first revive price of 48.
		DataManager.Instance.Inventory.SetItemGained(Items.Scarab, 50);
		AdvertManager.Instance.Init();
		// The checkpoint is touched first so that every revive has a place to put the player.
		Touch(AddCheckpoint(new Vector3(10, 0, 0)));
		HitObject spikes = Spikes();
		// Each call kills the player on the same spikes and waits up to 400 frames for the dialog.
		// It checks the game is paused and returns the dialog object for the buttons.
		Func<GameObject> die = () =>
		{
			Touch(spikes);
			Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<UISaveMeDialogHandler>() != null, 400));
			Assert.True(GameManager.Instance.PauseGame.IsPaused);
			return Object.FindObjectOfType<UISaveMeDialogHandler>().gameObject;
		};

		// Scarabs: refused when short, then paid
		GameObject saveMe = die();
		Assert.Equal(0f, Time.timeScale);
		// Using 10 of the 50 scarabs leaves 40, which is 8 short of the price, so the Scarabs
		// button shows the refusal message and charges nothing.
		Assert.Equal("48", saveMe.GetComponent<UISaveMeDialogHandler>()._scarabReviveCostLabel.text);
		DataManager.Instance.Inventory.SetItemUsed(Items.Scarab, 10);
		Click(saveMe.transform, "Scarabs");
		Assert.Equal("Not enough scarabs available.", DialogText());
		Click(Object.FindObjectOfType<UIDialogBoxHandler>(), "OKOnly");
		// Giving back 10 restores 50. Paying 48 leaves the 2 asserted below, and the game resumes
		// before the respawn.
		DataManager.Instance.Inventory.SetItemGained(Items.Scarab, 10);
		Click(saveMe.transform, "Scarabs");
		Assert.Equal(2, DataManager.Instance.Inventory.GetItemAmount(Items.Scarab));
		Assert.False(GameManager.Instance.PauseGame.IsPaused);
		Assert.True(EngineHost.RunUntil(Respawned, 400));
		// Unity's == reports a destroyed object as null while the C# reference still exists, so
		// this checks that the dialog was destroyed. Assert.Null would not see the difference.
		Assert.True(saveMe == null);

		// Elixir of life; the revive cost grows each time
		saveMe = die();
		// After one revive the scarab price reads 57, up from 48.
		Assert.Equal("57", saveMe.GetComponent<UISaveMeDialogHandler>()._scarabReviveCostLabel.text);
		DataManager.Instance.Inventory.SetItemGained(Items.ElixirOfLife, 1);
		Click(saveMe.transform, "Elixir");
		// The single elixir is consumed by the revive.
		Assert.Equal(0, DataManager.Instance.Inventory.GetItemAmount(Items.ElixirOfLife));
		Assert.True(EngineHost.RunUntil(Respawned, 400));

		// A watched advert, once per level
		saveMe = die();
		Click(saveMe.transform, "WatchAdvert");
		Assert.True(EngineHost.RunUntil(Respawned, 400));
		Assert.True(Level.SaveAdvertWatched);
		saveMe = die();
		// A second advert in the same level is refused by disabling the button. This same dialog
		// is then used for the restart.
		Assert.False(saveMe.GetComponent<UISaveMeDialogHandler>()._saveMe.isEnabled);

		// Restart, confirmed in a dialog, reloads the level
		Click(saveMe.transform, "Restart");
		Assert.Equal("Are you sure you want to restart this level?", DialogText());
		Click(Object.FindObjectOfType<UIDialogBoxHandler>(), "OK");
		// Two frames let the confirmed restart reload scene 0. That clears the pause, since
		// timeScale is back to 1, destroys the player and runs the registered builder that makes
		// Reloaded.
		EngineHost.RunFrames(2);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(_player == null);
		Assert.NotNull(GameObject.Find("Reloaded"));
	}

	static GameObject Enemy(string name, Vector3 position)
	{
		// The enemy is built inactive so that behaviours added by the caller wake only at
		// SetActive(true). It has a 10-unit trigger sphere as its range, a solid box as its body,
		// and a rigidbody.
		GameObject go = new GameObject(name) { layer = LayerMask.NameToLayer("Enemies") };
		go.SetActive(false);
		go.transform.position = position;
		SphereCollider range = go.AddComponent<SphereCollider>();
		range.isTrigger = true;
		range.radius = 10f;
		go.AddComponent<BoxCollider>();
		go.AddComponent<Rigidbody>();
		Child<MeshRenderer>(go, "Body");
		return go;
	}

	static Collision Hit(Collider other)
	{
		// Builds the Collision argument an OnCollisionEnter or OnCollisionExit handler receives,
		// with one contact placed at the other collider's position.
		return new Collision(other, new ContactPoint { otherCollider = other, point = other.transform.position });
	}

	[Fact]
	public void J23_EnemyPatrolsChasesHitsThePlayerAndDiesOfBandageHits()
	{
		BuildLevel();
		GameObject bandit = Enemy("Bandit", new Vector3(20, 1, 0));
		EnemyHitPoints enemyHp = bandit.AddComponent<EnemyHitPoints>();
		enemyHp._startingHitPoints = 2;
		enemyHp._killEffect = Child<ParticleSystem>(bandit, "Poof");
		enemyHp._killEffect.loop = false;
		bandit.AddComponent<HitObject>()._destroyOnHit = false;
		EnemyFollowPlayer chase = bandit.AddComponent<EnemyFollowPlayer>();
		EnemyFollowPath patrol = bandit.AddComponent<EnemyFollowPath>();
		// The path runs from A at x 10 to B at x 30, and the bandit starts between them at x 20.
		patrol._pathPoints = new List<Transform> { new GameObject("A").transform, new GameObject("B").transform };
		patrol._pathPoints[0].position = new Vector3(10, 1, 0);
		patrol._pathPoints[1].position = new Vector3(30, 1, 0);
		bandit.SetActive(true);

		// Patrols towards the first path point
		EngineHost.RunFrames(30);
		// Heading for A, the bandit is expected to cover 1.5 to 3 units in 30 frames.
		Assert.InRange(bandit.transform.position.x, 17f, 18.5f);

		// Chases the player who came into range, up to 2 units
		_player.transform.position = new Vector3(26, 1, 0);
		// The message goes to the bandit's own object, which holds its 10-unit range sphere, so
		// this reads as the player entering its range.
		Touch(bandit.transform);
		EngineHost.RunFrames(100);
		Assert.True(chase.IsFollowing);
		// With the player at x 26, the bandit is expected to stop 1.8 to 2.5 units short of him,
		// matching the 2-unit limit in the comment above.
		Assert.InRange(bandit.transform.position.x, 23.5f, 24.2f);

		// Touching the player hurts him and pauses the chase
		bandit.SendMessage("OnCollisionEnter", Hit(_player.collider));
		// The player's single hit point is gone, and the chase stops after the contact.
		Assert.Equal(0, _player.GetComponent<PlayerHitPoints>().CurrentHitPoints);
		Assert.False(chase.IsFollowing);

		// Two bandage hits kill him
		GameObject bandage = new GameObject("Bandage") { layer = LayerMask.NameToLayer("Bandages") };
		bandage.AddComponent<SphereCollider>();
		bandage.AddComponent<HitObject>()._destroyOnHit = false;
		Collider body = bandit.GetComponent<BoxCollider>();
		// The bandage hits the bandit's solid box. The first of these hits leaves him alive with
		// one of his 2 hit points.
		bandage.SendMessage("OnCollisionEnter", Hit(body));
		Assert.True(enemyHp.IsAlive);
		bandage.SendMessage("OnCollisionEnter", Hit(body));
		Assert.False(enemyHp.IsAlive);
		Assert.False(patrol.IsMoving);
		EngineHost.RunFrames(40);
		// 40 frames after death the bandit's body renderer is off, the kill effect having been set
		// not to loop.
		Assert.False(bandit.GetComponentInChildren<MeshRenderer>().enabled);
	}

	[Fact]
	public void J23_ShooterFiresAtThePlayerInRangeAndItsGrappleHoldsHim()
	{
		// With 3 hit points, one grapple shot leaves the player alive with 2.
		BuildLevel(hitPoints: 3);
		GameObject shot = Prefab("GrappleShot");
		shot.layer = LayerMask.NameToLayer("Enemies");
		shot.AddComponent<SphereCollider>();
		shot.AddComponent<Rigidbody>();
		shot.AddComponent<HitObject>()._destroyOnHit = false;
		shot.AddComponent<LineRenderer>();
		shot.AddComponent<Grapple>()._pullSpeed = 10f;
		GameObject archer = Enemy("Archer", new Vector3(20, 1, 0));
		EnemyShoot shooter = archer.AddComponent<EnemyShoot>();
		shooter._shotPrefab = shot;
		shooter._shootPoint = Prefab("ShootPoint", archer).transform;
		shooter._shootPoint.localPosition = new Vector3(0, 1, 0);
		archer.SetActive(true);
		// Only grapples active in the hierarchy count, so the shot prefab itself, or any shot that
		// has been switched off, is left out.
		Func<Grapple[]> shots = () => Array.FindAll(Object.FindObjectsOfType<Grapple>(), g => g.gameObject.activeInHierarchy);

		EngineHost.RunFrames(30);
		// No shots are fired before the player enters the archer's range.
		Assert.Empty(shots());
		_player.transform.position = new Vector3(14, 1, 0);
		Touch(archer.transform);
		EngineHost.RunFrames(40);
		Assert.True(shooter.IsShooting);
		// 40 frames in range are expected to produce exactly two shots.
		Assert.Equal(2, shots().Length);

		// The first shot reaches the player
		GameObject first = shots()[0].gameObject;
		first.SendMessage("OnCollisionEnter", Hit(_player.collider));
		Assert.Equal(2, _player.GetComponent<PlayerHitPoints>().CurrentHitPoints);
		// The shot that hit the player is fixed to his rigidbody by a FixedJoint. After 30 frames
		// its SpringJoint pulls with a spring above 4.
		Assert.Same(_player.rigidbody, first.GetComponent<FixedJoint>().connectedBody);
		EngineHost.RunFrames(30);
		Assert.True(first.GetComponent<SpringJoint>().spring > 4f);

		// Out of range: no more shots
		Touch(archer.transform, "OnTriggerExit");
		// The count taken right after the player leaves range must not grow over the next 60
		// frames.
		int count = shots().Length;
		EngineHost.RunFrames(60);
		Assert.Equal(count, shots().Length);
	}

	[Fact]
	public void J23_ShooterShootsAgainWhenReactivatedStaysStillWhenKilledAndRespawnsWhole()
	{
		// With 9 hit points, the shots fired during this test cannot kill the player.
		BuildLevel(hitPoints: 9);
		GameObject shot = Prefab("Shot");
		shot.AddComponent<SphereCollider>();
		shot.AddComponent<HitObject>()._destroyOnHit = false;
		GameObject archer = Enemy("Archer", new Vector3(20, 1, 0));
		EnemyHitPoints enemyHp = archer.AddComponent<EnemyHitPoints>();
		enemyHp._startingHitPoints = 2;
		enemyHp._killEffect = Child<ParticleSystem>(archer, "Poof");
		// The Head collider is checked after Respawn, because a respawned enemy must have its
		// colliders back on.
		BoxCollider head = Child<BoxCollider>(archer, "Head");
		EnemyShoot shooter = archer.AddComponent<EnemyShoot>();
		shooter._shotPrefab = shot;
		shooter._shootPoint = Prefab("ShootPoint", archer).transform;
		EnemyFollowPath patrol = archer.AddComponent<EnemyFollowPath>();
		patrol._pathPoints = new List<Transform> { new GameObject("A").transform };
		archer.SetActive(true);
		// Shots are counted by the name prefix of their HitObject, so copies named after the Shot
		// prefab count whatever suffix they carry.
		Func<int> shots = () => Array.FindAll(Object.FindObjectsOfType<HitObject>(), h => h.name.StartsWith("Shot")).Length;
		_player.transform.position = new Vector3(14, 1, 0);

		// Switched off and on while shooting, he shoots again
		Touch(archer.transform);
		EngineHost.RunFrames(10);
		// The archer is switched off and on in the middle of shooting. He must be touched again
		// and then fire more than the count taken just before the wait.
		archer.SetActive(false);
		archer.SetActive(true);
		Touch(archer.transform);
		int count = shots();
		EngineHost.RunFrames(40);
		Assert.True(shots() > count);

		// Killed while shooting, he moves no more
		enemyHp.HitFor(2);
		EngineHost.RunFrames(60);
		Assert.False(patrol.IsMoving);

		// Respawned with his hit points and colliders; a trap hit costs one and sparks once
		enemyHp.Respawn();
		Assert.True(head.enabled);
		GameObject trap = Spikes().gameObject;
		trap.GetComponent<HitObject>()._onHitEffect = Child<ParticleSystem>(Prefabs, "Sparks").gameObject;
		// The spikes hit the archer's solid box through their trigger handler, taking him from 2
		// hit points to 1, so he stays alive.
		trap.SendMessage("OnTriggerEnter", archer.GetComponent<BoxCollider>());
		Assert.True(enemyHp.IsAlive);
		// Exactly one Sparks system must exist. The template under the inactive Prefabs holder is
		// not returned, so this is the single effect the hit spawned.
		Assert.Single(Array.FindAll(Object.FindObjectsOfType<ParticleSystem>(), p => p.name.StartsWith("Sparks")));
	}

	/// <summary>An object switched by the player walking through its trigger (ActivateByTrigger on every layer).</summary>
	static T Triggered<T>(string name, Vector3 position, bool deactivateOnExit, Action<T> setup = null) where T : ActivatableObject
	{
		// The object is built inactive with a trigger box. The caller's setup runs and
		// ActivateByTrigger is added before the object is activated, so every component wakes with
		// its fields set.
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().isTrigger = true;
		T activatable = go.AddComponent<T>();
		// True here means the object switches off again when the player leaves the trigger.
		activatable._autoDeactivate = deactivateOnExit;
		if (setup != null) setup(activatable);
		go.AddComponent<ActivateByTrigger>();
		go.SetActive(true);
		return activatable;
	}

	static string MessageText()
	{
		// Returns the text of the first label under the open message, or null when no message is
		// shown.
		UIMessageHandler message = Object.FindObjectOfType<UIMessageHandler>();
		return message == null ? null : message.GetComponentInChildren<UILabel>().text;
	}

	[Fact]
	public void J24_TriggerStartsATimedObjectAPopupAndACameraLockEachOnce()
	{
		BuildLevel();
		CameraController camera = Camera.main.GetComponent<CameraController>();

		// Timed object: counts down once a second, then goes off when carried out of its zone
		UILabel timer = new GameObject("Timer").AddComponent<UILabel>();
		// The timed supply starts at 5 seconds, writes its time to the timer label, and has a
		// rigidbody and an explosion effect.
		ActivatableTimedObject supply = Triggered<ActivatableTimedObject>("Supply", new Vector3(5, 1, 0), true, t =>
		{
			t.Time = 5f;
			t._timerLabels = new List<UILabel> { timer };
			t._destroyEffectPrefab = Child<ParticleSystem>(t.gameObject, "Boom").transform;
			t.gameObject.AddComponent<Rigidbody>();
		});
		Touch(supply);
		// Sixty-two frames are expected to contain exactly one tick: Time drops from 5 to 4 and
		// the label reads 0:04.
		EngineHost.RunFrames(62);
		Assert.Equal(4f, supply.Time);
		Assert.Equal("0:04", timer.text);
		Touch(supply, "OnTriggerExit");
		// Leaving the zone while the timer still runs destroys the supply within 500 frames and
		// hides its timer label.
		Assert.True(EngineHost.RunUntil(() => supply == null, 500));
		Assert.False(timer.gameObject.activeSelf);

		// UI pop-up, shown once while the player stays
		ActivatableUI hint = Triggered<ActivatableUI>("Hint", new Vector3(8, 1, 0), false, u =>
		{
			u._uiElementToActivate = ActivatableUI.UIElement.Message;
			u._message = "Mind the gap!";
		});
		Touch(hint);
		// Staying in the trigger after entering must not open a second message, so exactly one
		// UIMessageHandler exists.
		Touch(hint, "OnTriggerStay");
		Assert.Equal("Mind the gap!", MessageText());
		Assert.Single(Object.FindObjectsOfType<UIMessageHandler>());

		// Camera lock: fixed zoom inside, the old zoom back outside
		Assert.Equal(80f, camera.ZoomDistance);
		// Inside the lock the zoom is fixed at 120 and pinch zooming is off.
		ActivatableCameraFOV cameraLock = Triggered<ActivatableCameraFOV>("CameraLock", new Vector3(10, 1, 0), true, c => c._newCameraDistance = 120f);
		Touch(cameraLock);
		Assert.Equal(120f, camera.ZoomDistance);
		Assert.False(camera.IsZoomingEnabled);
		Touch(cameraLock, "OnTriggerExit");
		// After leaving, the zoom returns to the 80 it had before the lock, and zooming is enabled
		// again.
		EngineHost.RunFrames(2);
		Assert.Equal(80f, camera.ZoomDistance);
		Assert.True(camera.IsZoomingEnabled);
	}

	static void Relation(ActivationRelation.ActionRequirements requirements, int amount, bool show, List<ActivatableObject> actions, ActivatableObject reaction)
	{
		// The relation is built inactive, so ActivationRelation wakes with its requirements, the
		// count, the show flag, the actions and its single reaction already set.
		GameObject relationObject = new GameObject("Relation");
		relationObject.SetActive(false);
		ActivationRelation relation = relationObject.AddComponent<ActivationRelation>();
		relation._requirements = requirements;
		relation._requiresNumberAmount = amount;
		relation._activationShow = show;
		relation._actions = actions;
		relation._reactions = new List<ActivatableObject> { reaction };
		relationObject.SetActive(true);
	}

	[Fact]
	public void J24_LeversOpenTheDoorWhenAllAreOnAndTheGateFromTwoOfThree()
	{
		BuildLevel();
		CameraController camera = Camera.main.GetComponent<CameraController>();
		// A movement speed of 10 lets the camera reach the door at x 40 and come back within the
		// frame limits below.
		camera._cameraMovementSpeed = 10f;
		// ActivateByTrigger takes a layer mask, so the player's layer number becomes a single bit.
		int playerLayer = 1 << LayerMask.NameToLayer("Player");
		AnimatedActivatableObject left = Triggered<AnimatedActivatableObject>("LeverL", new Vector3(-5, 1, 0), false);
		AnimatedActivatableObject right = Triggered<AnimatedActivatableObject>("LeverR", new Vector3(5, 1, 0), false);
		AnimatedActivatableObject third = Triggered<AnimatedActivatableObject>("LeverM", new Vector3(0, 1, 0), false);
		// Only the two outer levers are limited to the player's layer. The middle lever keeps its
		// default.
		left.GetComponent<ActivateByTrigger>()._activatedBy = right.GetComponent<ActivateByTrigger>()._activatedBy = playerLayer;
		AnimatedActivatableObject door = new GameObject("Door").AddComponent<AnimatedActivatableObject>();
		door.transform.position = new Vector3(40, 1, 0);
		// The door waits 3 seconds before closing after its requirement fails.
		door._deactivationDelay = 3f;
		AnimatedActivatableObject gate = new GameObject("Gate").AddComponent<AnimatedActivatableObject>();
		// The door needs both outer levers, and because the show flag is true the camera visits it
		// when it opens. The gate needs any 2 of the 3 levers and is not shown.
		Relation(ActivationRelation.ActionRequirements.RequiresAll, 0, true, new List<ActivatableObject> { left, right }, door);
		Relation(ActivationRelation.ActionRequirements.RequiresNumber, 2, false, new List<ActivatableObject> { left, right, third }, gate);

		// A bandage (another layer) does not pull a lever
		GameObject bandage = new GameObject("Bandage") { layer = LayerMask.NameToLayer("Bandages") };
		// A bandage collider on its own layer entering the left lever's trigger must not activate
		// it.
		left.SendMessage("OnTriggerEnter", bandage.AddComponent<SphereCollider>());
		Assert.False(left.IsActivated);
		Touch(left);
		Assert.True(left.GetComponent<Animator>().GetBool("Activate"));
		// With only one lever on, 60 frames pass and neither reaction opens.
		EngineHost.RunFrames(60);
		Assert.False(door.IsActivated);
		Assert.False(gate.IsActivated);

		Touch(right);
		// The right lever meets both requirements, so the door and the gate open within 120
		// frames.
		Assert.True(EngineHost.RunUntil(() => door.IsActivated && gate.IsActivated, 120));
		Assert.True(door.GetComponent<Animator>().GetBool("Activate"));
		// The camera travels out past x 30 towards the door at x 40, then returns near the player,
		// below x 7.
		Assert.True(EngineHost.RunUntil(() => camera.transform.position.x > 30f, 120));
		Assert.True(EngineHost.RunUntil(() => camera.transform.position.x < 7f, 300));

		// A third lever on top of the two needed keeps the gate open
		Touch(third);
		EngineHost.RunFrames(120);
		Assert.True(gate.IsActivated);

		// A lever off and on again before the door's delayed close: the door stays open
		left.Deactivate();
		EngineHost.RunFrames(60);
		left.Activate();
		EngineHost.RunFrames(240);
		Assert.True(door.IsActivated);
	}

	[Fact]
	public void J22_J24_TrapKillsThePlayerWhoRespawnsAtTheCheckpointWithALifeLessAndItsSavesRestored()
	{
		// These locals are filled by the levelObjects callback while the scene is built.
		Checkpoint checkpoint = null;
		Scarab scarab = null;
		BuildLevel(targetTime: 60f, levelObjects: () =>
		{
			checkpoint = AddCheckpoint(new Vector3(0, 0, 0));
			scarab = AddScarab(new Vector3(6, 1, 0));
			AddScarab(new Vector3(50, 1, 0));
		});
		// The save components are added while the scarab, the crate and the lever are in their
		// first state. The checkpoint touched next is the point whose state every respawn below
		// must restore.
		scarab.gameObject.AddComponent<ScarabCheckpointSave>();
		GameObject crate = new GameObject("Crate");
		crate.transform.position = new Vector3(8, 1, 0);
		crate.AddComponent<BoxCollider>();
		crate.AddComponent<Rigidbody>();
		crate.AddComponent<MovingObjectCheckpointSave>();
		AnimatedActivatableObject lever = new GameObject("Lever").AddComponent<AnimatedActivatableObject>();
		lever.gameObject.AddComponent<ActivatableObjectCheckpointSave>();
		Touch(checkpoint);
		Assert.Same(checkpoint, Checkpoint.GetLastActivatedCheckPoint());
		// Touching the checkpoint makes it the last activated one and shows its message, spaces
		// included.
		Assert.Equal("Checkpoint   Reached!", MessageText());

		Touch(scarab);
		Assert.True(EngineHost.RunUntil(() => scarab.IsCollected, 120));
		// After the checkpoint, the scarab is collected, the crate is moved and frozen, and the
		// lever is turned on. The respawn must undo all of these changes.
		crate.transform.position = new Vector3(20, 1, 0);
		crate.rigidbody.isKinematic = true;
		lever.Activate();
		_player.transform.position = new Vector3(40, 1, 0);
		// The player is moved to x 40 first, so a respawn at the checkpoint shows up as a change
		// of position.
		Touch(Spikes());
		Assert.Equal(0, _player.GetComponent<PlayerHitPoints>().CurrentHitPoints);
		Assert.False(_player.GetComponentInChildren<MeshRenderer>().enabled);

		Assert.True(EngineHost.RunUntil(Respawned, 400));
		// The checkpoint at the origin plus its spawn point 2 units up gives (0, 2, 0).
		Assert.Equal(new Vector3(0, 2, 0), _player.transform.position);
		Assert.True(_player.GetComponentInChildren<MeshRenderer>().enabled);
		// Three starting lives become 2, and the lives HUD label follows.
		Assert.Equal(2, Level.LivesRemaining);
		Assert.Equal("2", Object.FindObjectOfType<UILivesController>().GetComponentInChildren<UILabel>().text);
		Assert.False(scarab.IsCollected);
		Assert.Equal(new Vector3(6, 1, 0), scarab.transform.position);
		Assert.Equal(0, Level.ScarabsCollected);
		Assert.Equal(new Vector3(8, 1, 0), crate.transform.position);
		Assert.False(crate.rigidbody.isKinematic);
		// The lever's restored state is checked one frame after the respawn.
		EngineHost.RunFrames(1);
		Assert.False(lever.IsActivated);
	}

	[Fact]
	public void J22_J35_NinjaSkinKeepsOneStrongPowerupThroughRespawnsAndTakesItAlong()
	{
		Checkpoint checkpoint = null;
		BuildLevel(levelObjects: () => checkpoint = AddCheckpoint(Vector3.zero));
		// A child tagged as the back equipment slot is added to the player, along with a skins
		// handler holding a default pirate skin and a ninja skin that carries swords.
		Child(_player, "Back").tag = "ItemEquipmentLocationBack";
		SkinsHandler skins = GameManager.Instance.gameObject.AddComponent<SkinsHandler>();
		skins._defaultSkinPrefab = Prefab("Default").AddComponent<PirateSkin>().gameObject;
		NinjaSkin ninja = Prefab("Ninja").AddComponent<NinjaSkin>();
		ninja._ninjaSwordsPrefab = Prefab("Swords");
		skins._ninjaSkinPrefab = ninja.gameObject;
		// The ninja skin is switched on before the checkpoint is touched, so the first death
		// happens while wearing it.
		skins.ActivateSkin(SkinsHandler.AvailableSkins.NinjaSkin);
		Touch(checkpoint);
		Action dieAndRespawn = () =>
		{
			Touch(Spikes());
			// Death is confirmed first, by the rigidbody turning kinematic within 10 frames. Then
			// the respawn is awaited, so the two waits cannot pass on the same state.
			Assert.True(EngineHost.RunUntil(() => !Respawned(), 10));
			Assert.True(EngineHost.RunUntil(Respawned, 400));
		};

		dieAndRespawn();
		// After one death in the ninja skin the player carries exactly one strong bandage powerup,
		// not one more per respawn.
		Assert.Single(_player.GetComponents<StrongBandagePowerup>());
		skins.ActivateSkin(SkinsHandler.AvailableSkins.DefaultSkin);
		EngineHost.RunFrames(1);
		dieAndRespawn();
		// Once the default skin is back, a death leaves no strong bandage powerup on the player.
		Assert.Null(_player.GetComponent<StrongBandagePowerup>());
	}

	[Fact]
	public void J24_GravityWellSwingingTrapAndArrowActWhileTheyAreOn()
	{
		BuildLevel();
		Rigidbody body = _player.rigidbody;

		// Gravity well: lifts and centres what is inside while on
		_player.transform.position = new Vector3(1.5f, 2, 0);
		// The well is centred at (0, 5, 0) and sized 4 by 10, so it spans x -2 to 2 and y 0 to 10.
		// The player at (1.5, 2) starts inside it.
		GravityWell well = Triggered<GravityWell>("Well", new Vector3(0, 5, 0), false, w =>
		{
			w.GetComponent<BoxCollider>().size = new Vector3(4, 10, 1);
			Child<ParticleSystem>(w.gameObject, "Swirl");
			Sound<SoundEffectManager>(w.gameObject);
		});
		// The player switches it on; a collider without its own body in the well is left alone
		well.GetComponent<ActivateByTrigger>()._activatedBy = 1 << LayerMask.NameToLayer("Player");
		well.SendMessage("OnTriggerEnter", new GameObject("Rock").AddComponent<SphereCollider>());
		Touch(well);
		// While the well is on, the player's gravity is off and his drag is 5.
		Assert.False(body.useGravity);
		Assert.Equal(5f, body.drag);
		EngineHost.RunFrames(30);
		// After 30 frames he has moved in from x 1.5 towards the well's centre, below x 1.3, and
		// rises faster than 1 unit per second.
		Assert.True(_player.transform.position.x < 1.3f);
		Assert.True(body.velocity.y > 1f);
		Touch(well, "OnTriggerExit");
		// Leaving the well restores gravity and sets drag back to 0.
		Assert.True(body.useGravity);
		Assert.Equal(0f, body.drag);

		// Swinging trap: heads for its upper stop until switched on, then swings between its limits;
		// frozen at the stop once off, and swings again when switched on anew
		SwingingTrap trap = Triggered<SwingingTrap>("Trap", new Vector3(20, 5, 0), true, t =>
		{
			t._trapRigidbody = t.gameObject.AddComponent<Rigidbody>();
			t._trapHingeJoint = t.gameObject.AddComponent<HingeJoint>();
			t._stopPosition = SwingingTrap.StopPosition.UpperLimit;
			Child<OnCollider>(t.gameObject, "Blade").gameObject.AddComponent<BoxCollider>();
		});
		HingeJoint hinge = trap._trapHingeJoint;
		// Before it is switched on, the trap drives its motor at +150 towards the upper stop.
		EngineHost.RunFrames(2);
		Assert.True(hinge.useMotor);
		Assert.Equal(150f, hinge.motor.targetVelocity);
		Touch(trap);
		Assert.True(hinge.useMotor);
		// Once switched on, the trap swings within limits of -70 to 70 degrees.
		Assert.Equal(-70f, hinge.limits.min);
		Assert.Equal(70f, hinge.limits.max);
		// Near the lower limit (-68) the motor pushes at +150. Near the upper limit (67) it
		// reverses to -150.
		hinge.angle = -68f;
		EngineHost.RunFrames(2);
		Assert.Equal(150f, hinge.motor.targetVelocity);
		hinge.angle = 67f;
		EngineHost.RunFrames(2);
		Assert.Equal(-150f, hinge.motor.targetVelocity);
		Assert.True(hinge.useMotor);
		GameObject blade = trap.GetComponentInChildren<OnCollider>().gameObject;
		// A blade contact with the player stops the motor, and the end of the contact starts it
		// again.
		blade.SendMessage("OnCollisionEnter", Hit(_player.collider));
		Assert.False(hinge.useMotor);
		blade.SendMessage("OnCollisionExit", Hit(_player.collider));
		Assert.True(hinge.useMotor);
		// Leaving the zone switches the trap off, because it was made with auto-deactivation. The
		// motor stops and the rigidbody turns kinematic. Entering again frees the rigidbody.
		Touch(trap, "OnTriggerExit");
		EngineHost.RunFrames(2);
		Assert.False(hinge.useMotor);
		Assert.True(trap._trapRigidbody.isKinematic);
		Touch(trap);
		Assert.False(trap._trapRigidbody.isKinematic);

		// Arrow change: points the helping arrow elsewhere while the player is in the zone
		GameObject arrowObject = new GameObject("HelpingArrow");
		arrowObject.SetActive(false);
		arrowObject.AddComponent<BoxCollider>().isTrigger = true;
		HelpingArrow arrow = arrowObject.AddComponent<HelpingArrow>();
		arrow._arrow = Prefab("Arrow", arrowObject).transform;
		// Arrow position 1 is a 90-degree turn about z, and position 0 is no turn.
		arrow._arrowPositions = new List<Vector3> { Vector3.zero, new Vector3(0, 0, 90) };
		arrowObject.SetActive(true);
		ActivatableArrowChange change = Triggered<ActivatableArrowChange>("ArrowZone", new Vector3(30, 1, 0), true, a =>
		{
			a._helpingArrowObject = arrow;
			// Entering the zone selects position 1, so the arrow's z angle reads 90 to three
			// decimal places.
			a._positionChangeOnActivate = 1;
		});
		Touch(change);
		Assert.Equal(90f, arrow._arrow.localRotation.eulerAngles.z, 3);
		Touch(change, "OnTriggerExit");
		EngineHost.RunFrames(2);
		// Leaving the zone puts the arrow back at position 0.
		Assert.Equal(0, arrow.CurrentArrowPosition);
	}

	[Fact]
	public void J24_FallingPlatformSpawnerAndTorchRunOnTheirTimers()
	{
		BuildLevel();

		// Falling platform: warns, falls after its time, comes back after the respawn time
		GameObject platform = new GameObject("FallingPlatform");
		platform.SetActive(false);
		platform.AddComponent<BoxCollider>();
		GameObject slab = Prefab("Slab", platform);
		slab.tag = "FallingPlatforms";
		slab.transform.localPosition = new Vector3(0, 3, 0);
		// The slab is a kinematic child 3 units up, with a material whose _Alpha is 1, so that
		// falling, fading and restoring can each be checked.
		slab.AddComponent<Rigidbody>().isKinematic = true;
		Material stone = new Material((Shader)null);
		stone.SetFloat("_Alpha", 1f);
		slab.AddComponent<MeshRenderer>().material = stone;
		FallingPlatform falling = platform.AddComponent<FallingPlatform>();
		falling._fallOffTimeSeconds = 1f;
		falling._respawnTimeSeconds = 2f;
		falling._warningEffect = Child<ParticleSystem>(platform, "Dust");
		falling._breakingEffect = Child<ParticleSystem>(platform, "Crack");
		platform.SetActive(true);
		// The material instance from the renderer is kept, so later alpha changes are read from
		// that instance.
		Material alpha = slab.GetComponent<MeshRenderer>().materials[0];

		// A player contact starts the warning effect. The fall follows after the 1-second fall-off
		// time.
		platform.SendMessage("OnCollisionEnter", Hit(_player.collider));
		Assert.True(falling._warningEffect.isPlaying);
		// By 62 frames the platform has broken: its collider is off and the slab is no longer
		// kinematic, so it falls.
		EngineHost.RunFrames(62);
		Assert.True(falling._breakingEffect.isPlaying);
		Assert.False(platform.collider.enabled);
		Assert.False(slab.rigidbody.isKinematic);
		EngineHost.RunFrames(30);
		Assert.True(alpha.GetFloat("_Alpha") < 1f);
		// The slab is placed far below, and the respawn must bring it back to its local (0, 3, 0).
		// With the platform at the origin that is also its world position.
		slab.transform.position = new Vector3(0, -30, 0);
		Assert.True(EngineHost.RunUntil(() => platform.collider.enabled, 200));
		Assert.Equal(new Vector3(0, 3, 0), slab.transform.position);
		Assert.True(slab.rigidbody.isKinematic);
		// After the respawn the slab is kinematic again, and its alpha climbs back to 1.
		Assert.True(EngineHost.RunUntil(() => alpha.GetFloat("_Alpha") == 1f, 400));

		// Spawner: one timed object a second while on, and at once when switched on again; each spawned one goes off when its timer runs out
		GameObject crate = Prefab("TimedCrate");
		crate.AddComponent<Rigidbody>();
		ActivatableTimedObject timed = crate.AddComponent<ActivatableTimedObject>();
		// The crate template keeps running its timer outside any zone and has no timer labels.
		timed._autoDeactivate = false;
		timed._timerLabels = new List<UILabel>();
		timed._destroyEffectPrefab = Child<ParticleSystem>(crate, "Boom").transform;
		ActivatableSpawnableObject spawner = Triggered<ActivatableSpawnableObject>("Spawner", new Vector3(10, 8, 0), true, sp =>
		{
			sp._frequency = 1f;
			// The spawner makes one crate per second while on, and each crate gets a 2-second
			// timer.
			sp._spawnableObject = new ActivatableSpawnableObject.SpawnObject { spawnableObject = crate, timedObjectTimer = 2 };
		});
		// Only active timed objects count, so the crate template is left out.
		Func<int> crates = () => Array.FindAll(Object.FindObjectsOfType<ActivatableTimedObject>(), t => t.gameObject.activeInHierarchy).Length;
		// Switching the spawner on creates a crate at once.
		Touch(spawner);
		Assert.Equal(1, crates());
		// Switching the object off and on again spawns another crate at once, so there are 2. The
		// next one comes after 62 frames, making 3.
		spawner.gameObject.SetActive(false);
		spawner.gameObject.SetActive(true);
		Assert.Equal(2, crates());
		EngineHost.RunFrames(62);
		Assert.Equal(3, crates());
		// Once the player leaves, no more crates are spawned. The existing ones go away as their
		// 2-second timers run out.
		Touch(spawner, "OnTriggerExit");
		EngineHost.RunFrames(60);
		Assert.Equal(3, crates());
		Assert.True(EngineHost.RunUntil(() => crates() == 0, 200));

		// Torch: lights and turns to its colour when on, fades to black and goes out when off
		DynamicTorch torch = Triggered<DynamicTorch>("Torch", new Vector3(20, 3, 0), true, t =>
		{
			// The torch colour is orange (1, 0.5, 0). The light is checked against it below with
			// some margin, since the colour is reached over time.
			t._torchColour = new Color(1f, 0.5f, 0f);
			Child<ParticleSystem>(t.gameObject, "Flame");
			Child<Light>(t.gameObject, "Glow");
			Sound<SoundEffectManager>(t.gameObject);
		});
		Light light = torch.GetComponentInChildren<Light>();
		// Thirty frames pass before the torch is touched, so the torch has been running in its off
		// state first.
		EngineHost.RunFrames(30);
		Touch(torch);
		EngineHost.RunFrames(180);
		Assert.True(light.enabled);
		Assert.True(torch.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.True(light.color.r > 0.9f && light.color.g > 0.45f && light.color.b == 0f);
		Touch(torch, "OnTriggerExit");
		// After the player leaves, the light fades for up to 1500 frames. It ends fully black and
		// disabled, and the flame stops.
		Assert.True(EngineHost.RunUntil(() => !light.enabled, 1500));
		Assert.True(light.color == Color.black);
		Assert.False(torch.GetComponentInChildren<ParticleSystem>().isPlaying);
	}

	static Scarab AddScarab(Vector3 position)
	{
		// The scarab is built inactive, with a trigger sphere, a mesh, glitter and sound in place
		// before the Scarab component wakes.
		GameObject go = new GameObject("Scarab");
		go.SetActive(false);
		go.transform.position = position;
		go.AddComponent<SphereCollider>().isTrigger = true;
		Child<MeshRenderer>(go, "Mesh");
		Child<ParticleSystem>(go, "Glitter");
		Sound<SoundEffectManager>(go);
		Scarab scarab = go.AddComponent<Scarab>();
		go.SetActive(true);
		return scarab;
	}

	[Fact]
	public void J25_ScarabFliesToThePlayerAndTheHudCountsScarabsAndTime()
	{
		Scarab scarab = null;
		// A 20-second target time and two scarabs are created before the level properties and the
		// HUD wake.
		BuildLevel(targetTime: 20f, levelObjects: () =>
		{
			scarab = AddScarab(new Vector3(4, 1, 0));
			AddScarab(new Vector3(50, 1, 0));
		});
		GameObject hourGlass = new GameObject("HourGlass");
		hourGlass.SetActive(false);
		// The hourglass gets 4 frames, Frame00 to Frame03. Its Beat tween starts disabled, so
		// switching it on is observable.
		Sprites(hourGlass, 4);
		hourGlass.AddComponent<UISpriteSteppedAnimation>();
		UILabel clock = Child<UILabel>(hourGlass, "Time");
		TweenScale beat = Child<TweenScale>(hourGlass, "Beat");
		beat.enabled = false;
		HourGlassController controller = hourGlass.AddComponent<HourGlassController>();
		controller._tickTock = Sound<SoundEffectManager>(Prefab("Tick", hourGlass));
		controller._tickTockEnd = Sound<SoundEffectManager>(Prefab("End", hourGlass));
		hourGlass.SetActive(true);
		// Before any time has passed, the clock shows the full 20 seconds.
		Assert.Equal("0:20", clock.text);

		// The scarab flies to the player, then the HUD shows the count and half the bar
		Touch(scarab);
		EngineHost.RunFrames(1);
		// One frame after the touch, the scarab has already moved from x 4 towards the player at x
		// 0.
		Assert.True(scarab.transform.position.x < 4f);
		Assert.True(EngineHost.RunUntil(() => scarab.IsCollected, 120));
		Assert.False(scarab.GetComponentInChildren<MeshRenderer>().enabled);
		Assert.True(scarab.GetComponent<SoundEffectManager>().IsPlaying);
		UIScarabController hud = Object.FindObjectOfType<UIScarabController>();
		Assert.Equal("1", hud.GetComponentInChildren<UILabel>().text);
		// One of the two scarabs is half. With 11 frames, Frame00 to Frame10, half lands on the
		// middle frame, Frame05.
		Assert.Equal("Frame05", hud.GetComponent<UISprite>().spriteName);

		// The hourglass counts down, turns its sand, beats in the last 15 s and ticks in the last 5 s
		EngineHost.RunUntil(() => Time.timeSinceLevelLoad >= 5.2f);
		Assert.Equal("0:15", clock.text);
		Assert.Equal("Frame01", hourGlass.GetComponent<UISprite>().spriteName);
		Assert.True(beat.enabled);
		Assert.False(controller._tickTock.IsPlaying);
		// At 15.2 seconds, under 5 remain, and the tick-tock sound plays.
		EngineHost.RunUntil(() => Time.timeSinceLevelLoad >= 15.2f);
		Assert.True(controller._tickTock.IsPlaying);
	}

	/// <summary>The HUD's pause and resume buttons, the pause bar, a powerup button and three level markers.</summary>
	static void AddPauseUi()
	{
		// The powerup button goes into both disabled lists, so J27 can check that pausing disables
		// it and resuming enables it again.
		UIButton powerup = new GameObject("PowerupButton").AddComponent<UIButton>();
		GameObject resume = new GameObject("Resume");
		// Pause and resume are built inactive and linked to each other. Only pause is then
		// switched on, so the HUD starts with the pause button showing.
		resume.SetActive(false);
		GameObject pause = new GameObject("Pause");
		pause.SetActive(false);
		ResumeButton resumeButton = resume.AddComponent<ResumeButton>();
		resumeButton._pauseButton = pause;
		resumeButton._disabledButtons = new List<UIButton> { powerup };
		resumeButton._buttonClickSound = Sound<SoundEffectManager>(Prefab("Click", resume));
		PauseButton pauseButton = pause.AddComponent<PauseButton>();
		pauseButton._resumeButton = resume;
		pauseButton._disabledButtons = new List<UIButton> { powerup };
		pauseButton._worldLevelText = new GameObject("WorldLevel").AddComponent<UILabel>();
		pauseButton._buttonClickSound = Sound<SoundEffectManager>(Prefab("Click", pause));
		pause.SetActive(true);

		GameObject barObject = new GameObject("PauseBar");
		PauseBarUI bar = barObject.AddComponent<PauseBarUI>();
		bar._buttonClickSound = Sound<SoundEffectManager>(Prefab("Click", barObject));
		Button(barObject, "Restart", bar, "RestartLevel");
		Button(barObject, "Store", bar, "ShowStore");
		Button(barObject, "WorldMap", bar, "ReturnToWorldMap");
		Button(barObject, "Settings", bar, "ShowSettings");

		// Three markers with steps 0, 1 and 2 stand at x 10, 35 and 60. The marker manager is
		// added after them, so they exist when it wakes.
		for (int i = 0; i < 3; i++)
		{
			LevelMarker marker = new GameObject("Marker" + i).AddComponent<LevelMarker>();
			marker._step = i;
			marker.transform.position = new Vector3(10 + 25 * i, 1, 0);
		}
		new GameObject("Markers").AddComponent<LevelMarkerManager>();
	}

	[Fact]
	public void J27_PauseStopsTheLevelAndToursTheMarkersUntilResumed()
	{
		EnterLevel(AddPauseUi);
		Transform camera = Camera.main.transform;
		PauseButton pause = Object.FindObjectOfType<PauseButton>();
		GameObject resume = pause._resumeButton;
		UIButton powerup = pause._disabledButtons[0];

		// OnClick is sent straight to the pause button, which pauses the game, sets timeScale to
		// 0, swaps itself for resume, fills the world and level text and disables the powerup
		// button.
		pause.SendMessage("OnClick");
		Assert.True(GameManager.Instance.PauseGame.IsPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(pause.gameObject.activeSelf);
		Assert.True(resume.activeSelf);
		Assert.Equal("The Great Pyramid\n03", pause._worldLevelText.text);
		Assert.False(powerup.isEnabled);

		// The camera shows the nearest marker, then the next one, while the level stands still
		Assert.True(EngineHost.RunUntil(() => camera.position.x > 2f, 120));
		Assert.True(camera.position.x < 4f);
		Assert.True(EngineHost.RunUntil(() => camera.position.x > 25f, 400));
		Assert.Equal(new Vector3(0, 1, 0), _player.transform.position);

		// A dialog that asks for a pause finds the game paused, so closing it leaves it paused
		GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Sure?", "Yes", "No", true, null, null);
		Click(Object.FindObjectOfType<UIDialogBoxHandler>(), "Cancel");
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<UIDialogBoxHandler>() == null, 60));
		Assert.True(GameManager.Instance.PauseGame.IsPaused);

		// Resuming undoes each pause effect, and within 600 frames the camera is back near the
		// player.
		resume.SendMessage("OnClick");
		Assert.False(GameManager.Instance.PauseGame.IsPaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(pause.gameObject.activeSelf);
		Assert.False(resume.activeSelf);
		Assert.True(powerup.isEnabled);
		Assert.True(EngineHost.RunUntil(() => camera.position.x < 7f, 600));
	}

	[Fact]
	public void J27_PauseBarOpensSettingsAndStoreRestartsAndQuitsToTheWorldMap()
	{
		EnterLevel(AddPauseUi);
		PauseBarUI bar = Object.FindObjectOfType<PauseBarUI>();
		// The game is paused first so that the pause bar's buttons are pressed in the state the
		// bar appears in.
		Object.FindObjectOfType<PauseButton>().SendMessage("OnClick");

		Click(bar, "Settings");
		// Unity names instantiated copies with a (Clone) suffix, so this finds the settings screen
		// made from the UI prefab.
		Assert.NotNull(GameObject.Find("Settings(Clone)"));
		Click(bar, "Store");
		Assert.NotNull(Object.FindObjectOfType<UIStoreHandler>());

		// Restart: confirmed, the level loads again behind the loading screen
		GameObject player = _player;
		Click(bar, "Restart");
		Assert.Equal("Are you sure you want to restart this level?", DialogText());
		Click(Object.FindObjectOfType<UIDialogBoxHandler>(), "OK");
		Assert.False(GameManager.Instance.PauseGame.IsPaused);
		// The confirmed restart unpauses the game and shows the loading screen titled for level
		// 03.
		Assert.Equal("The Great Pyramid  -  Level  03", Object.FindObjectOfType<UILoadingScreenHandler>()._titleText.text);
		StartLoadedLevel();
		Assert.True(player == null);
		Assert.NotNull(GameManager.Instance.Player);

		// Quit to the world map
		GameManager manager = GameManager.Instance;
		// The pause bar is searched again because the restart rebuilt the scene and destroyed the
		// old one.
		bar = Object.FindObjectOfType<PauseBarUI>();
		Object.FindObjectOfType<PauseButton>().SendMessage("OnClick");
		Click(bar, "WorldMap");
		Assert.Equal("Quit level and go to world map?", DialogText());
		Click(Object.FindObjectOfType<UIDialogBoxHandler>(), "OK");
		Assert.Equal(GameManager.MenuLoader.WorldMap, manager.CurrentMenu);
		// The level ends up in the MainMenu scene within 60 frames with time running again.
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu", 60));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void J28_CameraFollowsThePlayerAndPinchZoomsWithinItsLimits()
	{
		BuildLevel();
		CameraController camera = Camera.main.GetComponent<CameraController>();
		// At zoom 80 the camera sits 80 units behind the player's start at (0, 1, 0).
		Assert.Equal(new Vector3(0, 1, -80), camera.transform.position);

		// Follows the player to within its leash of 6 units at zoom 80
		_player.transform.position = new Vector3(30, 11, 0);
		Assert.True(EngineHost.RunUntil(() => camera.transform.position.x > 23f, 900));
		EngineHost.RunFrames(300);
		Vector3 offset = _player.transform.position - camera.transform.position;
		// Once settled, the camera's offset in x and y from the player is expected to be 5.9 to
		// 6.5 units, so it trails him by about its 6-unit leash.
		Assert.InRange(new Vector2(offset.x, offset.y).magnitude, 5.9f, 6.5f);

		// Pinch: fingers closing zoom out, spreading zoom in, within 50..100
		ScaleGesture pinch = GameManager.Instance.GlobalScaleGesture;
		// The first call, 100 pixels apart, starts a pinch and leaves the zoom at 80. Spreading to
		// 120 apart gives 60. Spreading to 300 apart would go below the lower limit, so the zoom
		// stops at 50. These values match one zoom unit per pixel of change in finger distance.
		pinch.RaiseScaled(new Vector2(500, 300), new Vector2(600, 300));
		Assert.Equal(80f, camera.ZoomDistance);
		pinch.RaiseScaled(new Vector2(490, 300), new Vector2(610, 300));
		Assert.Equal(60f, camera.ZoomDistance);
		pinch.RaiseScaled(new Vector2(400, 300), new Vector2(700, 300));
		Assert.Equal(50f, camera.ZoomDistance);
		// A single point ends that pinch. A new one starts at 100 apart. Closing to 60 apart takes
		// 50 up to 90, and closing to 20 apart would reach 130, so the zoom stops at the upper
		// limit of 100.
		pinch.RaiseScaled(new Vector2(600, 300));
		pinch.RaiseScaled(new Vector2(500, 300), new Vector2(600, 300));
		pinch.RaiseScaled(new Vector2(520, 300), new Vector2(580, 300));
		Assert.Equal(90f, camera.ZoomDistance);
		pinch.RaiseScaled(new Vector2(540, 300), new Vector2(560, 300));
		Assert.Equal(100f, camera.ZoomDistance);
		EngineHost.RunFrames(600);
		// After 600 frames the camera has moved back to match zoom 100, so its z is about -100.
		Assert.InRange(camera.transform.position.z, -100.1f, -99.5f);
		// The player's trigger sphere is found by its isTrigger flag, and its radius is checked to
		// three decimal places.
		SphereCollider reach = Array.Find(_player.GetComponents<SphereCollider>(), c => c.isTrigger);
		Assert.Equal(1.5f * Mathf.Pow(2f, 1.5f), reach.radius, 3);

		// Switched off, it takes no pinch
		camera.enabled = false;
		pinch.RaiseScaled(new Vector2(500, 300), new Vector2(600, 300));
		Assert.Equal(100f, camera.ZoomDistance);
	}

	[Fact]
	public void J28_IntroCameraVisitsTheScenesPlaysTheLaunchAndLoadsTheFirstLevel()
	{
		BuildLevel();
		GameObject video = new GameObject("LaunchVideo");
		// The launch video starts invisible, with a 0.5-second fade-in and a non-looping
		// 10-frames-per-second animation. Both are disabled, so the intro camera starting them can
		// be observed.
		Sprites(video, 5).alpha = 0f;
		TweenAlpha fade = video.AddComponent<TweenAlpha>();
		fade.from = 0f;
		fade.to = 1f;
		fade.duration = 0.5f;
		fade.enabled = false;
		UISpriteAnimation launch = video.AddComponent<UISpriteAnimation>();
		launch.loop = false;
		launch.framesPerSecond = 10;
		launch.enabled = false;

		GameObject intro = new GameObject("IntroCamera");
		// The intro camera is built inactive at (0, 0, -80), with two scene targets, three
		// durations and the video set before it wakes.
		intro.SetActive(false);
		intro.transform.position = new Vector3(0, 0, -80);
		L00CameraController controller = intro.AddComponent<L00CameraController>();
		controller._scenes = new List<Transform> { new GameObject("Tomb").transform, new GameObject("Gate").transform };
		controller._scenes[0].position = new Vector3(20, 0, 0);
		controller._scenes[1].position = new Vector3(20, 15, 0);
		controller._durationPerScene = new List<float> { 0.5f, 0.5f, 0.5f };
		controller._launchVideo = video;
		intro.SetActive(true);

		EngineHost.RunFrames(20);
		// After 20 frames the camera has not yet left its start.
		Assert.Equal(new Vector3(0, 0, -80), intro.transform.position);
		// It first reaches the tomb's x of 20, then the gate's y of 15, then starts the fade, and
		// only after that the launch animation.
		Assert.True(EngineHost.RunUntil(() => intro.transform.position.x > 19.5f, 120));
		Assert.True(EngineHost.RunUntil(() => intro.transform.position.y > 14.5f, 120));
		Assert.True(EngineHost.RunUntil(() => fade.enabled, 60));
		Assert.False(launch.enabled);
		Assert.True(EngineHost.RunUntil(() => launch.enabled, 60));
		// When the intro is over, its camera object is destroyed, the launch animation has
		// stopped, and the first level of the Great Pyramid is current with its loading screen
		// shown.
		Assert.True(EngineHost.RunUntil(() => intro == null, 120));
		Assert.False(launch.isPlaying);
		Assert.Equal("W01L01", GameManager.Instance.LevelSequence.CurrentLevel.ToString());
		Assert.Equal("The Great Pyramid  -  Level  01", Object.FindObjectOfType<UILoadingScreenHandler>()._titleText.text);
	}

	static Touch Finger(TouchPhase phase, float x, float y, float dx = 0f)
	{
		// One touch in the given phase at (x, y), with a horizontal movement of dx since the last
		// frame.
		return new Touch { phase = phase, position = new Vector2(x, y), deltaPosition = new Vector2(dx, 0) };
	}

	static void Frame(params Touch[] touches)
	{
		// The given touches stand for one frame of input. A call with no touches clears them.
		Input.SetTouches(touches);
		EngineHost.RunFrames(1);
	}

	[Fact]
	public void J40_TouchesBecomeFingerDownTapPanZoomAndFingerUp()
	{
		BuildLevel();
		UserInputController input = new GameObject("Input").AddComponent<UserInputController>();
		List<string> calls = new List<string>();
		input.OnFingerDown = p => calls.Add("down " + p);
		input.OnFingerUp = p => calls.Add("up " + p);
		input.OnTap = p => calls.Add("tap " + p);
		input.OnPan = p => calls.Add("pan " + p);
		// The zoom value is multiplied by 60 and rounded, so the assert can compare a whole number
		// in the string.
		input.OnZoom = z => calls.Add("zoom " + Mathf.RoundToInt(z * 60));

		// A touch that moves only 2 by 1 pixels before ending counts as a tap, reported at the end
		// position, before the finger-up.
		Frame(Finger(TouchPhase.Began, 100, 100));
		Frame(Finger(TouchPhase.Ended, 102, 101));
		Assert.Equal(new[] { "down (100.0, 100.0)", "tap (102.0, 101.0)", "up (102.0, 101.0)" }, calls);

		// A pan is reported past 20 pixels, and its release is no tap
		calls.Clear();
		Frame(Finger(TouchPhase.Began, 200, 200));
		// The 15-pixel move reports nothing. At 40 pixels the pan is reported as the offset from
		// the start, and the release that follows is no tap.
		Frame(Finger(TouchPhase.Moved, 215, 200));
		Frame(Finger(TouchPhase.Moved, 240, 200));
		Frame(Finger(TouchPhase.Ended, 240, 200));
		Assert.Equal(new[] { "down (200.0, 200.0)", "pan (40.0, 0.0)", "up (240.0, 200.0)" }, calls);

		// Two fingers spreading by 20 pixels zoom in; lifting them is no tap
		calls.Clear();
		// Two fingers moving apart by 10 pixels each, 20 in all, report zoom 20. Lifting one of
		// them reports up and no tap.
		Frame(Finger(TouchPhase.Moved, 300, 300, -10), Finger(TouchPhase.Moved, 600, 300, 10));
		Frame(Finger(TouchPhase.Ended, 300, 300));
		Assert.Equal(new[] { "zoom 20", "up (300.0, 300.0)" }, calls);

		// A finger on a UI element starts nothing
		calls.Clear();
		// A collider on the UI layer is placed at the origin just in front of it, and the mouse
		// position is put at the screen centre.
		GameObject uiButton = new GameObject("UIButton") { layer = LayerMask.NameToLayer("UI") };
		uiButton.transform.position = new Vector3(0, 0, 0.6f);
		uiButton.AddComponent<BoxCollider>();
		Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		Frame(Finger(TouchPhase.Began, 640, 360));
		Frame(Finger(TouchPhase.Ended, 640, 360));
		// The empty frame clears the touches, and a begin and end on the UI element produce no
		// callbacks at all.
		Frame();
		Assert.Empty(calls);
	}
}
