// Jobs J21, J26 and J31: the player's bandages and slingshot, the detach button, starting powerups,
// and a tutorial that ends on a sling.
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;
using static TestWorld;
using Items = InventoryDataManager.Items;

/// <summary>
/// Each test builds its own scene, mostly through BuildLevel. The static fields are overwritten on
/// each build, so they only hold the objects of the level built last.
/// </summary>
public class PlayerTests
{
	/// <summary>
	/// The player from BuildLevel, tagged Player and on the Player layer. It is kept inactive while
	/// its components are added and wired.
	/// </summary>
	static GameObject _player;
	/// <summary>
	/// The player's BandageManager, which the tests read to count bandages and check what they are
	/// attached to.
	/// </summary>
	static BandageManager _bandages;
	/// <summary>
	/// Two poles on the Poles layer, at (-4, 6, 0) and (4, 6, 0). The point midway between them is
	/// (0, 6, 0).
	/// </summary>
	static GameObject[] _poles;

	/// <summary>
	/// Creates a child of the parent named after the component type, for example
	/// "SoundEffectsManager", and hands it to TestWorld.Sound with 0.5f.
	/// </summary>
	static T Sound<T>(GameObject parent) where T : Component
	{
		return TestWorld.Sound<T>(Child(parent, typeof(T).Name), 0.5f);
	}

	/// <summary>
	/// Gestures are raised in screen coordinates, so a world position is projected through
	/// Camera.main. This needs the MainCamera-tagged camera that BuildLevel creates.
	/// </summary>
	static Vector2 ScreenPoint(Vector3 world)
	{
		return Camera.main.WorldToScreenPoint(world);
	}

	// A level as its scene would hold it: managers, camera, level areas, two poles and the player.
	static void BuildLevel()
	{
		EngineHost.Reset();
		new GameObject("GameManager").AddComponent<GameManager>();
		// The camera is tagged MainCamera so that Camera.main finds it. It sits at z = -20, which
		// puts it 20 units from the z = 0 plane where the poles and player stand.
		GameObject cam = new GameObject("Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 0, -20);
		Add<AudioSource>("Audio").gameObject.AddComponent<SceneAudioManager>();
		new GameObject("Level").AddComponent<LevelProperties>();
		// The LevelAreas object carries a TapGesture. TapOn raises its taps on
		// GameManager.Instance.GlobalTapGesture.
		new GameObject("LevelAreas") { tag = "LevelAreas" }.AddComponent<TapGesture>();

		_poles = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			_poles[i] = new GameObject("Pole" + i) { layer = LayerMask.NameToLayer("Poles") };
			// For i = 0 this gives (-4, 6, 0) and for i = 1 it gives (4, 6, 0), so the poles are 8
			// units apart at the same height.
			_poles[i].transform.position = new Vector3(i == 0 ? -4 : 4, 6, 0);
			_poles[i].AddComponent<BoxCollider>();
		}

		// The bandage prefab, kept out of the way
		int bandageLayer = LayerMask.NameToLayer("Bandages");
		GameObject prefab = new GameObject("Bandage") { layer = bandageLayer };
		// At z = 1000 the prefab's End collider lies far from the z = 0 plane where the poles,
		// player and jar are placed.
		prefab.transform.position = new Vector3(0, 0, 1000);
		GameObject end = new GameObject("End") { layer = bandageLayer };
		end.transform.parent = prefab.transform;
		end.transform.localPosition = Vector3.zero;
		end.AddComponent<SphereCollider>();
		end.AddComponent<HitObject>()._destroyOnHit = false;
		// The End child becomes the bandage's end point. J21 reads it as EndPoint and expects it
		// to land within 1 unit of the pole.
		prefab.AddComponent<Bandage>()._endPoint = end.transform;

		_player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
		// While the player is inactive, Unity holds back the components' Awake and OnEnable. They
		// run at SetActive(true) below, once _bandagePrefab and the sound fields are already set.
		_player.SetActive(false);
		_player.AddComponent<Rigidbody>();
		_player.AddComponent<SphereCollider>();
		_player.AddComponent<PlayerHitPoints>();
		_bandages = _player.AddComponent<BandageManager>();
		_bandages._bandagePrefab = prefab;
		SlingshotHandler slingshot = _player.AddComponent<SlingshotHandler>();
		slingshot._slingStartSound = Sound<SoundEffectPlayRandom>(_player);
		slingshot._slingStartSound._soundEffects = new List<AudioClip> { new AudioClip("sling", 0.5f) };
		slingshot._releaseSound = Sound<SoundEffectsManager>(_player);
		_player.AddComponent<PanGesture>();
		_player.AddComponent<ShowPlayer>();
		_player.AddComponent<ActionManager>();
		_player.SetActive(true);
		// One frame lets the freshly activated components run their first update before any
		// gesture is raised.
		EngineHost.RunFrames(1);
	}

	/// <summary>
	/// Raises a tap at the target's projected screen position, then runs one frame so the shot
	/// bandage resolves before the caller asserts.
	/// </summary>
	static void TapOn(GameObject target)
	{
		GameManager.Instance.GlobalTapGesture.RaiseTapped(ScreenPoint(target.transform.position));
		EngineHost.RunFrames(1);
	}

	[Fact]
	public void J21_TapShootsABandageThatAnchorsOnAPole()
	{
		BuildLevel();
		TapOn(_poles[0]);

		// The bandages are read through GameManager.Instance.ActionManager.BandageManager here,
		// rather than through the _bandages field.
		Bandage[] attached = GameManager.Instance.ActionManager.BandageManager.GetAttachedBandages();
		Assert.Single(attached);
		Assert.Same(_poles[0], attached[0].AttachedTo);
		// The end point must lie within 1 world unit of the pole's centre.
		Assert.True(Vector3.Distance(attached[0].EndPoint.position, _poles[0].transform.position) < 1);
		// Once a bandage has anchored, the player carries a SpringJoint.
		Assert.NotNull(_player.GetComponent<SpringJoint>());
	}

	[Fact]
	public void J21_SlingshotAfterTwoAnchorsPushesTowardsTheCentreAndDetaches()
	{
		BuildLevel();
		TapOn(_poles[0]);
		TapOn(_poles[1]);
		// Two anchored bandages count as the maximum, and the slingshot below relies on that.
		Assert.True(_bandages.MaxBandagesAttached);

		PanGesture pan = _player.GetComponent<PanGesture>();
		SlingshotHandler slingshot = _player.GetComponent<SlingshotHandler>();
		// The pan starts on the player's own screen position. This is what puts the
		// SlingshotHandler into its slinging state.
		pan.RaisePanStarted(ScreenPoint(_player.transform.position));
		Assert.True(slingshot.IsSlinging);
		// Dragging to (0, -3, 0) for ten frames pulls the player below y = -1, which shows the
		// drag moves it.
		pan.RaisePanned(ScreenPoint(new Vector3(0, -3, 0)));
		EngineHost.RunFrames(10);
		Assert.True(_player.transform.position.y < -1);

		// On release, slinging ends and the player moves upward, but both bandages stay attached
		// until the player nears the centre.
		pan.RaisePanCompleted(ScreenPoint(new Vector3(0, -3, 0)));
		Assert.False(slingshot.IsSlinging);
		Assert.True(_player.rigidbody.velocity.y > 0);
		Assert.Equal(2, _bandages.GetAttachedBandages().Length);

		// The flight (physics' part) brings the player near the centre between the poles
		_player.transform.position = new Vector3(0, 5, 0);
		// (0, 5, 0) is 1 unit below the poles' midpoint (0, 6, 0). Within two frames, both
		// bandages detach and the SpringJoint is removed.
		EngineHost.RunFrames(2);
		Assert.Empty(_bandages.GetAttachedBandages());
		Assert.Null(_player.GetComponent<SpringJoint>());
	}

	[Fact]
	public void J21_DetachButtonFreesAllBandages()
	{
		BuildLevel();
		TapOn(_poles[0]);
		TapOn(_poles[1]);
		GameObject button = new GameObject("DetachButton");
		button.AddComponent<DetachButton>()._buttonClickSound = Sound<SoundEffectManager>(button);

		// OnClick is sent the same way a UI click would deliver it. The button's sound is assigned
		// before the click.
		button.SendMessage("OnClick");
		EngineHost.RunFrames(1);

		Assert.Empty(_bandages.GetAttachedBandages());
		Assert.Null(_player.GetComponent<SpringJoint>());
		Assert.Single(Object.FindObjectsOfType<Bandage>()); // only the prefab is left
	}

	[Fact]
	public void J21_DropOffButtonLetsGoOfTheCarriedObjectAndKeepsTheAnchor()
	{
		BuildLevel();
		TapOn(_poles[0]);
		// The jar goes on the PickUpObjects layer at (2, -3, 0) and has a body and collider so it
		// can be held by a spring.
		GameObject jar = new GameObject("Jar") { layer = LayerMask.NameToLayer("PickUpObjects") };
		jar.transform.position = new Vector3(2, -3, 0);
		jar.AddComponent<BoxCollider>();
		jar.AddComponent<Rigidbody>();
		GameObject pickUp = new GameObject("PickUpButton");
		GameObject dropOff = new GameObject("DropOffButton");
		// The drop-off button starts hidden. Picking up the jar must show it, and dropping the jar
		// off must show the pick-up button again.
		dropOff.SetActive(false);
		PickUpButton pickUpButton = pickUp.AddComponent<PickUpButton>();
		pickUpButton._dropOffButton = dropOff;
		pickUpButton._buttonClickSound = Sound<SoundEffectManager>(pickUp);
		DropOffButton dropOffButton = dropOff.AddComponent<DropOffButton>();
		dropOffButton._pickUpButton = pickUp;
		dropOffButton._buttonClickSound = Sound<SoundEffectManager>(dropOff);

		// Tapping the jar attaches the pickup bandage to it, with the SpringJoint on the jar
		// rather than on the player.
		TapOn(jar);
		Assert.Same(jar, _bandages.PickupBandage.AttachedTo);
		Assert.NotNull(jar.GetComponent<SpringJoint>());
		Assert.True(dropOff.activeSelf);

		// Dropping off clears PickupBandage and the jar's joint, while the single pole bandage
		// stays anchored.
		dropOff.SendMessage("OnClick");
		EngineHost.RunFrames(1);

		Assert.Null(_bandages.PickupBandage);
		Assert.Null(jar.GetComponent<SpringJoint>());
		Assert.Same(_poles[0], Assert.Single(_bandages.GetAttachedBandages()).AttachedTo);
		Assert.True(pickUp.activeSelf);
	}

	[Fact]
	public void J31_AFinishedLandBoxTutorialStaysDoneThroughLaterSlingsAndTheButtonGoingOff()
	{
		TestWorld.Reset();
		BuildLevel();
		// Four steps that the shown powerup bar completes at once, then a sling from the box
		DataManager.Instance.GameSettings.Set("AlwaysShowPowerupBar", true);
		// Each of these four steps has _powerupButton set. With AlwaysShowPowerupBar on, they
		// finish immediately.
		List<TutorialStepHandler> steps = new List<TutorialStepHandler>();
		for (int i = 0; i < 4; i++)
		{
			steps.Add(LevelFlowTests.Step());
			steps[i]._powerupButton = true;
		}
		// The fifth step's trigger object. Once the step completes, the object is destroyed, and
		// Unity then compares it equal to null.
		GameObject spot = new GameObject("Spot");
		steps.Add(LevelFlowTests.Step(trigger: spot));
		steps[4]._slingingStart = true;
		TutorialSequenceHandler tutorial = LevelFlowTests.Sequence(steps.ToArray());
		tutorial._landBox = true;
		// The Animator is added before AnimatedActivatableObject on the same object. The button is
		// activated before the tutorial starts.
		tutorial._button = new GameObject("Button").AddComponent<Animator>().gameObject.AddComponent<AnimatedActivatableObject>();
		tutorial._button.Activate();
		bool finished = false;
		tutorial._onTutorialFinished = () => finished = true;
		// The player's collider entering the tutorial's trigger starts the sequence.
		tutorial.SendMessage("OnTriggerEnter", _player.collider);

		TapOn(_poles[0]);
		TapOn(_poles[1]);
		PanGesture pan = _player.GetComponent<PanGesture>();
		Vector2 onPlayer = ScreenPoint(_player.transform.position);
		// With both poles anchored, this pan start is the sling that the fifth step
		// (_slingingStart) waits for. One frame later, the tutorial has finished.
		pan.RaisePanStarted(onPlayer);
		EngineHost.RunFrames(1);
		Assert.True(finished && spot == null);

		// A later sling, and the box leaving the button, leave the finished tutorial alone
		pan.RaisePanCompleted(onPlayer);
		// Logged captures the output of the block. A second sling and the button's deactivation,
		// over three frames, must log no line containing "Exception:".
		Assert.DoesNotContain("Exception:", Logged(() =>
		{
			pan.RaisePanStarted(onPlayer);
			tutorial._button.Deactivate();
			EngineHost.RunFrames(3);
		}));
	}

	[Fact]
	public void J26_PowerupStartedTwiceIsRefusedAndUsesOneItem()
	{
		// This test builds only the GameManager, a player with a body and hit points, and the
		// powerup bar, without BuildLevel.
		EngineHost.Reset();
		new GameObject("GameManager").AddComponent<GameManager>();
		GameObject player = new GameObject("Player") { tag = "Player" };
		player.AddComponent<Rigidbody>();
		player.AddComponent<PlayerHitPoints>();
		PowerupsHandler powerups = new GameObject("PowerupBar").AddComponent<PowerupsHandler>();
		DataManager.Instance.Inventory.SetItemGained(Items.FeatherFall, 2);
		// The count is read back from the bar, not assumed to be 2, so the check below only
		// compares before with after.
		int count = powerups.GetPowerupCount(Items.FeatherFall);

		Assert.True(powerups.StartPowerup(Items.FeatherFall));
		// A second start of the same powerup while the first is running returns false.
		Assert.False(powerups.StartPowerup(Items.FeatherFall));

		// Of the two starts, only the accepted one uses an item, so the count drops by exactly 1.
		Assert.Equal(count - 1, powerups.GetPowerupCount(Items.FeatherFall));
		Assert.NotNull(player.GetComponent<FeatherFallPowerup>());
		// The FeatherFall powerup is added to the player and sets the rigidbody's drag to 3.
		Assert.Equal(3f, player.rigidbody.drag);
	}
}
