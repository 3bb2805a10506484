// Scripts that rest on the engine's time, life cycle and NGUI widgets: pause, delayed deactivation,
// rotation, level naming and stepping, message box, on/off toggle, stepped sprite animation.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestWorld;
using Worlds = LevelSequence.Worlds;
using Levels = LevelSequence.Levels;

public class EngineScriptTests
{
	[Fact]
	public void PauseStopsRotationAndDelayedDeactivationUntilUnpaused()
	{
		TestWorld.Reset();
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("Player") { tag = "Player" };
		GameObject spinner = new GameObject("Spinner");
		// The object is inactive while components are added and their fields set, so the scripts
		// wake only on SetActive(true) with the values already in place.
		spinner.SetActive(false);
		Rotate rotate = spinner.AddComponent<Rotate>();
		rotate._rotation = Rotate.Rotation.Up;
		rotate._speed = 90f;
		ActivatableInvisibleObject trigger = spinner.AddComponent<ActivatableInvisibleObject>();
		trigger._autoDeactivate = true;
		trigger._deactivationDelay = 1f;
		spinner.SetActive(true);

		trigger.Activate();
		EngineHost.RunFrames(30);
		Assert.True(trigger.IsActivated);
		// 30 frames turning 45 degrees at 90 degrees per second means 0.5 s went by, about 1/60 s
		// per frame. The turn is about the up axis, so up stays put.
		Assert.Equal(45f, Vector3.Angle(Vector3.forward, spinner.transform.forward), 1);
		Assert.True(Vector3.Angle(Vector3.up, spinner.transform.up) < 0.1f);

		PauseGame.Instance.Pause(false);
		Assert.Equal(0f, Time.timeScale);
		// With timeScale 0, 120 frames move neither the rotation nor the one-second deactivation
		// delay, so both run on scaled time.
		EngineHost.RunFrames(120);
		Assert.True(trigger.IsActivated);
		Assert.Equal(45f, Vector3.Angle(Vector3.forward, spinner.transform.forward), 1);

		PauseGame.Instance.Unpause();
		Assert.Equal(1f, Time.timeScale);
		// 30 frames before the pause plus 25 more make about 0.92 s, so the delay is still
		// running. 8 more make 63 frames, about 1.05 s, so it ends. 63 frames × 1.5 degrees gives
		// 94.5 degrees.
		EngineHost.RunFrames(25);
		Assert.True(trigger.IsActivated);
		EngineHost.RunFrames(8);
		Assert.False(trigger.IsActivated);
		Assert.Equal(94.5f, Vector3.Angle(Vector3.forward, spinner.transform.forward), 1);
	}

	[Fact]
	public void WorldLevelNamesScenesAndStepsAcrossWorlds()
	{
		TestWorld.Reset();
		LevelSequence sequence = LevelSequence.Instance;
		Assert.Equal("W01L01", sequence.NextLevel.ToString());
		Assert.Equal("W02L15", new LevelSequence.WorldLevel(Worlds.RockyCaves, Levels.LevelFifteen).ToString());
		Assert.Equal("W01L15", sequence.GetPreviousLevel(new LevelSequence.WorldLevel(Worlds.RockyCaves, Levels.LevelOne)).ToString());
		Assert.Equal("W02L06", sequence.GetPreviousLevel(new LevelSequence.WorldLevel(Worlds.RockyCaves, Levels.LevelSeven)).ToString());
		Assert.True(sequence.GetPreviousLevel(new LevelSequence.WorldLevel(Worlds.Temple, Levels.LevelOne)).IsNone());

		// Loading the last level of a world steps the next level into the following world.
		MenuTests.BuildMenu();
		Assert.True(LevelSequence.Instance.LoadLevel(new LevelSequence.WorldLevel(Worlds.Temple, Levels.LevelFifteen), false));
		Assert.Equal("W02L01", LevelSequence.Instance.NextLevel.ToString());
		Assert.Equal(16, LevelSequence.Instance.NextLevel.GetActualLevelNumber());
	}

	[Fact]
	public void MessageBoxShowsItsTextThenDestroysItselfAfterItsTween()
	{
		UIController ui = MenuTests.BuildMenu();
		ui.ShowMessage("Saved!");
		UIMessageHandler message = Object.FindObjectOfType<UIMessageHandler>();
		UILabel label = message.GetComponentInChildren<UILabel>();
		Assert.Equal("Saved!", label.text);

		EngineHost.RunFrames(33);
		// Unity-style equality makes a destroyed object compare equal to null. After 33 frames the
		// label has faded to alpha 0 while the box still exists, and 5 frames later it is gone.
		Assert.True(message != null);
		Assert.Equal(0f, label.alpha, 2);
		EngineHost.RunFrames(5);
		Assert.True(message == null);
	}

	[Fact]
	public void OnOffShowsTheLabelOfItsSliderValue()
	{
		TestWorld.Reset();
		GameObject go = new GameObject("Toggle");
		go.SetActive(false);
		UIOnOff toggle = go.AddComponent<UIOnOff>();
		toggle._on = Child<UILabel>(go, "On");
		toggle._off = Child<UILabel>(go, "Off");
		// The UISlider is fetched without ever being added here, so adding UIOnOff brings one
		// along. Hooking CheckOnOff to onChange makes slider changes update the labels.
		go.GetComponent<UISlider>().onChange.Add(new EventDelegate(toggle, "CheckOnOff"));
		go.SetActive(true);

		go.GetComponent<UISlider>().value = 0f;
		Assert.False(toggle.Value);
		Assert.False(toggle._on.gameObject.activeSelf);
		Assert.True(toggle._off.gameObject.activeSelf);

		// Setting Value moves the slider to 1, and the onChange hook then shows On and hides Off.
		toggle.Value = true;
		Assert.Equal(1f, go.GetComponent<UISlider>().value);
		Assert.True(toggle._on.gameObject.activeSelf);
		Assert.False(toggle._off.gameObject.activeSelf);
	}

	[Fact]
	public void SteppedAnimationStepsSortedFramesAndLoopsOnlyWhenAsked()
	{
		TestWorld.Reset();
		UIAtlas atlas = Add<UIAtlas>("Atlas");
		// The names are out of order, and one does not match the prefix. Only the three "frame_"
		// sprites count, and they are stepped in sorted order a, b, c.
		foreach (string name in new[] { "frame_b", "other", "frame_c", "frame_a" })
		{
			atlas.spriteList.Add(new UISpriteData { name = name });
		}
		GameObject go = new GameObject("Sprite");
		go.SetActive(false);
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.atlas = atlas;
		UISpriteSteppedAnimation anim = go.AddComponent<UISpriteSteppedAnimation>();
		anim._spritePrefix = "frame_";
		go.SetActive(true);

		Assert.Equal(3, anim.SpriteCount);
		List<string> seen = new List<string>();
		for (int i = 0; i < 3; i++)
		{
			anim.GoToNextFrame();
			seen.Add(sprite.spriteName);
		}
		// The animation starts at frame_a. Without looping, stepping past the last frame stays on
		// frame_c.
		Assert.Equal(new[] { "frame_b", "frame_c", "frame_c" }, seen);
		anim.GoToStartFrame();
		Assert.Equal("frame_a", sprite.spriteName);

		anim._loop = true;
		anim.GoToNextFrame();
		Assert.Equal("frame_b", sprite.spriteName);
		// With looping on, stepping back from frame_b goes to frame_a and then wraps to frame_c.
		// Stepping forward from frame_c wraps to frame_a. GoToFrame(1) is a zero-based index into
		// the sorted list.
		anim.GoToPreviousFrame();
		anim.GoToPreviousFrame();
		Assert.Equal("frame_c", sprite.spriteName);
		anim.GoToNextFrame();
		Assert.Equal("frame_a", sprite.spriteName);
		anim.GoToFrame(1);
		Assert.Equal("frame_b", sprite.spriteName);
	}
}
