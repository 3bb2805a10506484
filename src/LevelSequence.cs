/*
 * Keeps track of the current, previous and next world-level and loads scenes named after them. It
 * is a plain singleton, so its load coroutine runs on `GameManager`. A load starts asynchronously
 * with activation held back. `LoadingLevel` polls until progress reaches 0.9, marks the load done
 * and raises `OnSceneLoaded`. The scene only appears once the loading screen, which receives this
 * object, calls `ShowLoadedScene`. Only one load may run, and a finished load must be shown before
 * another can start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelSequence 
{
	#region variables
	private static LevelSequence _instance;
	
	/// <summary>
	/// Navigation wraps at these bounds, so `GetNextLevel` and `GetPreviousLevel` never reach
	/// worlds after `RockyCaves` even though the enum lists them.
	/// </summary>
	public const int MAX_WORLDS = 2;
	public const int MAX_LEVELS = 15;
	
	/// <summary>
	/// Raised when loading reaches 0.9, while the new scene is still waiting to activate.
	/// </summary>
	public Action OnSceneLoaded;
	#endregion
	
	#region Singleton
	private LevelSequence ()
	{
		CurrentLevel = new WorldLevel(Worlds.None, Levels.None);
		PreviousLevel = new WorldLevel(Worlds.None, Levels.None);
		// From None/None this gives W1L1.
		NextLevel = GetNextLevel(CurrentLevel);
	}
		
	public static LevelSequence Instance {
		get {
			if (_instance == null) {
				_instance = new LevelSequence();
			}
			return _instance;
		}
	}
	#endregion

	#region enums
	public enum Worlds
	{
		None,
		Temple,
		RockyCaves,	
		WaterCaves,
		CityOfTheDead,
		IceCaves,
		SnowyCity
	}
	
	public enum Levels
	{
		None,
		LevelOne,
		LevelTwo,
		LevelThree,
		LevelFour,
		LevelFive,
		LevelSix, 
		LevelSeven,
		LevelEight,
		LevelNine,
		LevelTen,
		LevelEleven,
		LevelTwelve,
		LevelThirteen, 
		LevelFourteen,
		LevelFifteen
	}
	#endregion
	
	#region sub-classes
	[Serializable]
	public class WorldLevel
	{
		public WorldLevel()
			: this(Worlds.None, Levels.None)
		{
		}
		
		public WorldLevel(Worlds world, Levels level)
		{
			World = world;
			Level = level;
		}
	
		public Worlds World {get;
              protected set;}
		public Levels Level {get;
              protected set;}
		
		public bool IsNone()
		{
			if (World == Worlds.None || Level == Levels.None) 
			{
				return true;
			}
			return false;
		}
		
		public override string ToString()
		{
			// The result is the scene name to load; `Temple`, `LevelThree` gives "W01L03".
			return string.Format("W{0}L{1}", ((int) World).ToString("D2"), FriendlyLevelName());
		}
		
		public string FriendlyWorldName()
		{
			switch (World) 
			{
				case Worlds.None:
					return string.Empty;
				case Worlds.Temple:
					return "The Great Pyramid";
				case Worlds.RockyCaves:
					return "The Bandit's Mine";
				case Worlds.WaterCaves:
					return "**Water Caves**";
				case Worlds.CityOfTheDead:
					return "**City of the Dead**";
				case Worlds.IceCaves:
					return "**Ice Caves**";
				case Worlds.SnowyCity:
					return "**Snowy City**";
				default:
					return string.Empty;
			}
		}
		
		public string FriendlyLevelName()
		{
			return ((int) Level).ToString("D2");
		}
		
		/// <summary>
		/// Counts levels across worlds: `RockyCaves` (2), level 4 gives (2−1)×15+4 = 19.
		/// </summary>
		public int GetActualLevelNumber()
		{
			if (Level == Levels.None) 
			{
				return 0;
			}
			
			return ((int)World - 1) * MAX_LEVELS + (int) Level;
		}
	}
	#endregion


	#region properties
	public WorldLevel CurrentLevel { get; private set; }
	public WorldLevel NextLevel { get; private set; }
	public WorldLevel PreviousLevel { get; private set; }
	public bool IsLoadingScene { get; private set; }
	public bool LoadingSceneDone { get; private set; }
	// A scene loads, or a loaded one waits to be shown: a new load is refused until then.
	private bool IsSceneBusy { get { return IsLoadingScene || (LoadingSceneDone && !_loadedSceneShowRequested); } }
	#endregion
	
	#region level loading
	public void ReloadLevel ()
	{
		Application.LoadLevel(Application.loadedLevel);
	}
	
	public void LoadLevel (Worlds world, Levels level, bool forceAdvert)
	{
		WorldLevel worldLevel = new WorldLevel(world, level);
		LoadLevel(worldLevel, forceAdvert);
	}
	
	/// <summary>
	/// A None world or level, or a load while another scene loads or waits to be shown, is refused
	/// with no state change. `PreviousLevel` is only replaced by a real level.
	/// </summary>
	public bool LoadLevel (WorldLevel worldLevel, bool forceAdvert)
	{
		if(worldLevel.IsNone())
		{
			Debug.LogError("Invalid World or level specified!");
			return false;
		}
		
		if (IsSceneBusy)
		{
			Debug.LogWarning("A scene is still loading or waiting to be shown... Exiting...");
			return false;
		}
		
		if (!CurrentLevel.IsNone()) 
		{
			PreviousLevel = CurrentLevel;
		}
		
		CurrentLevel = worldLevel;
		NextLevel = GetNextLevel(CurrentLevel);
		
		StartLoadSceneAsync(worldLevel.ToString(), true, forceAdvert, true);
		
		return true;
	}
	
	/// <summary>
	/// Steps forward: W1L15 → W2L1, W2L15 → None/None, and None/None → W1L1 (world 0 is bumped to
	/// 1).
	/// </summary>
	private WorldLevel GetNextLevel (WorldLevel CurrentLevel)
	{
		int intWorld = (int) CurrentLevel.World;
		int intLevel = (int) CurrentLevel.Level;
		
		if (intLevel == MAX_LEVELS) 
		{
			if (intWorld == MAX_WORLDS) 
			{
				intWorld = 0;
				intLevel = 0;
			}
			else
			{
				intWorld++;
				intLevel = 1;
			}
		}
		else
		{
			if (intWorld == 0) 
			{
				intWorld++;
			}
			intLevel++;
		}
		
		return new WorldLevel((Worlds) intWorld, (Levels) intLevel);
	}
	
	/// <summary>
	/// Steps back: W2L1 → W1L15, W1L1 → None/None, otherwise just the level drops by one.
	/// </summary>
	public WorldLevel GetPreviousLevel(WorldLevel currentLevel)
	{
		int intWorld = (int) currentLevel.World;
		int intLevel = (int) currentLevel.Level;
		
		if (intLevel == 1) 
		{
			if (intWorld == 1) 
			{
				intWorld = 0;
				intLevel = 0;
			}
			else
			{
				intWorld--;
				intLevel = MAX_LEVELS;
			}
		}
		else
		{
			intLevel--;
		}
		
		return new WorldLevel((Worlds) intWorld, (Levels) intLevel);
	}
	
	public bool LoadMainMenu ()
	{
		if (IsSceneBusy)
		{
			return false;
		}
		
		CurrentLevel = new WorldLevel(Worlds.None, Levels.None);
		PreviousLevel = new WorldLevel(Worlds.None, Levels.None);
		NextLevel = GetNextLevel(CurrentLevel);
		// The menu load shows no adverts and no hint.
		StartLoadSceneAsync("MainMenu", false, false, false);
		return true;
	}
	
	private void LoadScene (string level)
	{
		Application.LoadLevel(level);
	}
	
	private void StartLoadSceneAsync (string level, bool allowAdverts, bool forceAdvert, bool showHint)
	{		
		if (IsLoadingScene) 
		{
			Debug.LogWarning("There is already a Scene loading. Exiting...");		
			return;
		}
		
		// Blocks a new load while a finished one has not been shown; `ShowLoadedScene` sets
		// `_loadedSceneShowRequested` to lift this.
		if (LoadingSceneDone && !_loadedSceneShowRequested)
		{
			Debug.LogWarning("A scene is waiting to be shown... Exiting...");		
			return;
		}
		
		_loadedSceneShowRequested = false;
		LoadingSceneDone = false;
		IsLoadingScene = true;
		
		// With activation disabled, Unity holds `progress` at 0.9 until it is allowed, which
		// `LoadingLevel` waits for.
		_loadingScene = Application.LoadLevelAsync(level);
		_loadingScene.allowSceneActivation = false;
		
		GameManager.Instance.StartCoroutine(LoadingLevel(_loadingScene));
		
		// Passing this object lets the loading screen call `ShowLoadedScene` when it is ready.
		GameManager.Instance.UIContoller.ShowLoadingScreen(allowAdverts, forceAdvert, showHint, this);
	}
	
	private IEnumerator LoadingLevel (AsyncOperation sceneLoading)
	{
		Debug.Log("Loading Scene...");

		while(sceneLoading.progress < 0.9f)
		{
			yield return new WaitForEndOfFrame();
		}
		
		Debug.Log("Scene Loaded!");
		
		IsLoadingScene = false;
		LoadingSceneDone = true;
		
		if (OnSceneLoaded != null)
		{
			OnSceneLoaded();
		}
	}
	
	private bool _loadedSceneShowRequested;
	private AsyncOperation _loadingScene;
	
	/// <summary>
	/// Must follow a started load, since it clears `_loadingScene` after releasing it.
	/// </summary>
	public void ShowLoadedScene ()
	{
		_loadedSceneShowRequested = true;
		_loadingScene.allowSceneActivation = true;
		_loadingScene = null;
	}
	
	public void UnlockLevel(WorldLevel worldLevel)
	{
		DataManager.Instance.Worlds.UnlockWorldLevel(worldLevel);
	}
	#endregion
}
