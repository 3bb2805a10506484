/*
 * Acts as the shared access point for game services and objects and boots the game. Most accessors
 * look the target up on first use (by type, by tag, or through another singleton) and cache it; a
 * destroyed cached object compares equal to null, so the next call searches again in the new
 * scene. When `_keepManager` is set, the manager survives scene loads. It also starts `Init` one
 * frame after being enabled. `Init` begins loading the main-menu scene in the background with
 * activation held back, and releases it only when the data manager reports it has finished
 * initialising. `Update` keeps an unscaled frame time so `WaitForRealSeconds` keeps counting while
 * `Time.timeScale` is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TouchScript.Gestures;

public class GameManager : MonoBehaviour 
{
	/// <summary>
	/// Only read in `OnDataManagerInitDone`, and only in a debug build.
	/// </summary>
	public static bool _unlockLevels;
	public static bool _giveScarabs = false;
	private static GameManager _instance;
	/// <summary>
	/// Gates both `DontDestroyOnLoad` in `Awake` and the call to `Init` in `DoInit`; without it the
	/// instance only serves lookups.
	/// </summary>
	public bool _keepManager;
	
	private MenuLoader _currentMenu;
	public enum MenuLoader
	{
		MainMenu,
		WorldMap,
	}
	
	GameObject _player;
	GameObject _madu;
	Camera _camera;
	TapGesture _globalPressGesture;
	ScaleGesture _globalScaleGesture;
	FlickGesture _globalFlickGesture;
	PanGesture _globalPanGesture;
	UIController _uiController;
	PauseGame _pauseGame;
	LevelSequence _levelSequence;
	ActionManager _actionManager;
	LevelProperties _levelProperties;
	Transform _itemEquipLocation;
	SkinsHandler _skinsHandler;
	SignInManager _signInManager;
	DataManager _dataManager;
	LevelMarkerManager _levelMarkerManager;
	GraphicsQuality _graphicsQuality;
	MaduChat _maduChat;
	
	AsyncOperation _loadScene;
	
	#region Singleton
	/// <summary>
	/// Searches the scene rather than creating an instance, so this is null when no `GameManager`
	/// exists.
	/// </summary>
	public static GameManager Instance 
	{
		get 
		{
			if (_instance == null) 
			{
				_instance = FindObjectOfType<GameManager>();
			}
			return _instance;
		}
	}
	#endregion
	
	#region Instance Wrappers
	public GameObject Player 
	{
		get 
		{
			if (_player == null) 
			{
				_player = GameObject.FindGameObjectWithTag("Player");
			}
			return _player;
		}
	}
	
	public GameObject Madu
	{
		get
		{
			if(_madu == null)
			{
				_madu = GameObject.FindGameObjectWithTag("Madu");
			}
			return _madu;
		}
	}

	public Camera MainGameCamera 
	{
		get 
		{
			if (_camera == null) 
			{
				_camera = Camera.main;
			}
			return _camera;
		}
	}

	public TapGesture GlobalTapGesture
	{
		get 
		{
			// Unlike the other gesture getters, this returns null without caching when no
			// "LevelAreas" object exists, so a later call tries again.
			if (_globalPressGesture == null) 
			{
				GameObject go = GameObject.FindGameObjectWithTag("LevelAreas");
				if (go == null) 
				{
					return null;
				}
				_globalPressGesture = go.GetComponent<TapGesture>();
			}
			return _globalPressGesture;
		}
	}
	
	public ScaleGesture GlobalScaleGesture
	{
		get 
		{
			if (_globalScaleGesture == null) 
			{
				_globalScaleGesture = GameObject.FindGameObjectWithTag("LevelAreas").GetComponent<ScaleGesture>();
			}
			return _globalScaleGesture;
		}
	}
	
	public FlickGesture GlobalFlickGesture
	{
		get 
		{
			if (_globalFlickGesture == null) 
			{
				_globalFlickGesture = GameObject.FindGameObjectWithTag("LevelAreas").GetComponent<FlickGesture>();
			}
			return _globalFlickGesture;
		}
	}
	
	public PanGesture GlobalPanGesture
	{
		get 
		{
			if (_globalPanGesture == null) 
			{
				_globalPanGesture = GameObject.FindGameObjectWithTag("LevelAreas").GetComponent<PanGesture>();
			}
			return _globalPanGesture;
		}
	}
	
	public UIController UIContoller
	{
		get 
		{
			if (_uiController == null) 
			{
				_uiController = FindObjectOfType<UIController>();
			}
			return _uiController;
		}
	}
	
	public PauseGame PauseGame
	{
		get 
		{
			if (_pauseGame == null) 
			{
				_pauseGame = PauseGame.Instance;
			}
			return _pauseGame;
		}
	}
	
	public LevelSequence LevelSequence
	{
		get 
		{
			if (_levelSequence == null) 
			{
				_levelSequence = LevelSequence.Instance;
			}
			return _levelSequence;
		}
	}
	
	public ActionManager ActionManager
	{
		get 
		{
			if (_actionManager == null)
			{
				// Read from the `Player` object, so it follows that getter's re-search when the
				// player is replaced.
				_actionManager = Player.GetComponent<ActionManager>();
			}
			return _actionManager;
		}
	}
	
	public LevelProperties LevelProperties
	{
		get 
		{
			if (_levelProperties == null) 
			{
				_levelProperties = FindObjectOfType<LevelProperties>();
			}
			return _levelProperties;
		}
	}
	
	public Transform ItemEquipmentLocation
	{
		get
		{
			if(_itemEquipLocation == null) 
			{
				_itemEquipLocation = Player.FindChildByTag("ItemEquipmentLocationCentre").transform;			
}
			return _itemEquipLocation;
		}
	}
	
	public SkinsHandler SkinsHandler
	{
		get 
		{
			if (_skinsHandler == null) 
			{
				_skinsHandler = GetComponent<SkinsHandler>();
			}
			return _skinsHandler;
		}
	}
	
	/// <summary>
	/// These three forward to their own singletons on every call instead of caching here.
	/// </summary>
	public SignInManager SignInManager 
	{
		get 
		{
			return SignInManager.Instance;
		}
	}

	public DataManager DataManager 
	{
		get 
		{
			return DataManager.Instance;
		}
	}
	
	public AdvertManager AdvertManager
	{
		get 
		{
			return AdvertManager.Instance;
		}
	}
	
	public MenuLoader CurrentMenu
	{
		get 
		{
			return _currentMenu;
		}
		set 
		{
			_currentMenu = value;
		}
	}

	public LevelMarkerManager LevelMarkerManager
	{
		get
		{
			if(_levelMarkerManager == null)
			{
				_levelMarkerManager = GameObject.FindObjectOfType<LevelMarkerManager>();
			}
			return _levelMarkerManager;
		}
	}
	
	public GraphicsQuality GraphicsQuality
	{
		get 
		{
			if (_graphicsQuality == null) 
			{
				_graphicsQuality = GetComponent<GraphicsQuality>();
			}
			return _graphicsQuality;
		}
	}
	
	public MaduChat MaduChat
	{
		get 
		{
			if (_maduChat == null) 
			{
				_maduChat = FindObjectOfType<MaduChat>();
			}
			return _maduChat;
		}
	}
	#endregion
	
	#region properties
	public bool ShowAdvertPostWorldMap { get; set; }
	#endregion
	
	#region coroutines
	/// <summary>
	/// Lets code that is not a `MonoBehaviour` run coroutines on this object, tying them to this
	/// object's lifetime.
	/// </summary>
	public Coroutine CoroutineProvider (IEnumerator routine)
	{
		return StartCoroutine (routine);
	}
	
	/// <summary>
	/// The scene load starts before `DataManager.Init`, so the main menu streams in while data
	/// loads. Activation waits for `OnDataManagerInitDone`.
	/// </summary>
	public void Init ()
	{
		ShowAdvertPostWorldMap = true;

		// The setting defaults to true when absent, so signup is tracked once and the stored false
		// blocks it afterwards.
		if (DataManager.Instance.GameSettings.Get<bool>("ApplicationFirstRun", true))
		{
			HoneyTracksManagerBase.Space("Android").TrackSignup();
			DataManager.Instance.GameSettings.Set<bool>("ApplicationFirstRun", false);
		}
		
		HoneyTracksManagerBase.Space("Android").TrackLogin();

		_loadScene = Application.LoadLevelAsync("MainMenu");
		_loadScene.allowSceneActivation = false;
		
		AdvertManager.Instance.Init();
		
		BillingManager.Instance.Init();
		
		DataManager.Instance.Init(OnDataManagerInitDone);
	}
	
	/// <summary>
	/// Sums `_deltaTime` (real time) instead of `Time.deltaTime`, so a paused game still finishes
	/// the wait. For example, 1 second at 0.016 s frames ends after about 63 frames. Each step
	/// relies on `Update` refreshing `_deltaTime` earlier in the same frame.
	/// </summary>
	public IEnumerator WaitForRealSeconds (float seconds)
	{
		float elapsedTime = 0;
		while (elapsedTime < seconds)
		{
			yield return null;
			elapsedTime += _deltaTime;
		}
	}
	
	IEnumerator DoInit ()
	{	
		// Delays `Init` past the first frame so other objects have run their `Awake`/`Start`
		// before it touches them.
		yield return new WaitForEndOfFrame();
		
		if(_keepManager)
		{
			Init();
		}
	}
	#endregion
	
	#region Unity API
	void Awake ()
	{
		if(_keepManager)
		{
			DontDestroyOnLoad(gameObject);
		}
		CurrentMenu = MenuLoader.MainMenu;
	}
	
	void OnEnable ()
	{
		// Runs on every enable, so re-enabling a kept manager repeats `Init`.
		StartCoroutine(DoInit());
	}
	#endregion
	
	#region internal
	void Update ()
	{
		UpdateDeltaTime();
	}
	
	private float _deltaTime;
	private float _previousRealTimeSinceStartup;
	
	/// <summary>
	/// Measures the real time between `Update` calls. The first call measures from zero, giving the
	/// time since startup. A negative difference is clamped to 0.
	/// </summary>
	private void UpdateDeltaTime ()
	{
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		_deltaTime = realtimeSinceStartup - _previousRealTimeSinceStartup;
		_previousRealTimeSinceStartup = realtimeSinceStartup;
		
		if (_deltaTime < 0)
		{
			_deltaTime = 0;
		}
	}
	
	private void OnDataManagerInitDone ()
	{
		DataManager.Instance.GameSettings.Set<bool>("IsBetaVersion",false);
		
		// Lets the "MainMenu" load started in `Init` switch scenes now that saved data is
		// available.
		_loadScene.allowSceneActivation = true;
	
		if(Debug.isDebugBuild)
		{
			Debug.LogWarning("DEBUG BUILD!");
			
			if(_giveScarabs)
			{
				Debug.LogWarning("Giving 10k scarabs! THIS IS ONLY FOR DEBUGGING!");
				
				DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, 10000);
			}
			
			if (_unlockLevels)
			{
				Debug.LogWarning("Unlocking all levels! THIS IS ONLY FOR DEBUGGING!");
				
				// Unlocks every pair from W1L1 to `MAX_WORLDS`×`MAX_LEVELS`, which is 2×15 = 30
				// levels.
				for (int i = 1; i <= LevelSequence.MAX_WORLDS; ++i)
				{
					for (int j = 1; j <= LevelSequence.MAX_LEVELS; ++j)
					{
						Debug.LogWarning(string.Format("Unlocking World {0} Level {1}", i, j));
						DataManager.Worlds.UnlockWorldLevel(new LevelSequence.WorldLevel((LevelSequence.Worlds) i, (LevelSequence.Levels) j));
					}
				}
			}
		}
		
	}
	
	private void OnApplicationQuit()
	{
		//tracking logout
		HoneyTracksManagerBase.Space("Android").TrackLogout();
	}
	#endregion
}
