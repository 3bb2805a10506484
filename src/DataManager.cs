/*
 * The one place that holds all saved game data: settings, the player's record, the inventory, level
 * progress, achievements, the leaderboard and scarab transactions. Created on first use. `Init`
 * loads the stores one after another (local files, then the cloud slots, which answer only when
 * signed in), then level progress and achievements, keeps the result on this device and reports
 * once. `CheckConnection` answers on a later frame, on the main thread.
 */
using System;
using System.Collections;
using UnityEngine;

public class DataManager
{
	private static DataManager _instance;

	private LeaderboardDataManager _leaderboard;
	private ScarabTransactionsDataManager _scarabTransactions;
	private Action _onInitDone;

	private DataManager()
	{
		GameSettings = new GameSettingsDataManager();
		PlayerData = new PlayerDataManager();
		Inventory = new InventoryDataManager();
		Worlds = new WorldsDataManager();
		Achievements = new AchievementsManager();
	}

	#region Properties
	public static DataManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new DataManager();
			}
			return _instance;
		}
	}

	public GameSettingsDataManager GameSettings { get; private set; }
	public PlayerDataManager PlayerData { get; private set; }
	public InventoryDataManager Inventory { get; private set; }
	public WorldsDataManager Worlds { get; private set; }
	public AchievementsManager Achievements { get; private set; }

	/// <summary>
	/// Created on first access, after the instance exists, so its constructor may use the data manager.
	/// </summary>
	public LeaderboardDataManager Leaderboard
	{
		get
		{
			if (_leaderboard == null)
			{
				_leaderboard = new LeaderboardDataManager();
			}
			return _leaderboard;
		}
	}

	public ScarabTransactionsDataManager ScarabTransactions
	{
		get
		{
			if (_scarabTransactions == null)
			{
				_scarabTransactions = new ScarabTransactionsDataManager();
			}
			return _scarabTransactions;
		}
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Each step starts the next from its callbacks, so only one cloud load runs at a time. The
	/// player data goes first, because the achievements read its claims.
	/// </summary>
	public void Init(Action onDone)
	{
		_onInitDone = onDone;

		PlayerData.Load(DataProcessType.Both, OnPlayerDataLoaded, OnPlayerDataLoaded);
	}

	/// <summary>
	/// Saves every store locally and to the cloud. The worlds file is written first, because a
	/// cloud save of the worlds writes nothing when the cloud cannot be read.
	/// </summary>
	public void SaveAll()
	{
		GameSettings.Save();
		PlayerData.Save(DataProcessType.Both);
		Inventory.Save(DataProcessType.Both);
		Worlds.Save(DataProcessType.LocalOnly);
		Worlds.Save(DataProcessType.Both);
	}

	public void SaveAllLocal()
	{
		GameSettings.Save();
		PlayerData.Save(DataProcessType.LocalOnly);
		Inventory.Save(DataProcessType.LocalOnly);
		Worlds.Save(DataProcessType.LocalOnly);
	}

	/// <summary>
	/// Calls exactly one of the two on the next frame, through the GameManager's coroutines.
	/// </summary>
	public void CheckConnection(Action onAvailable, Action onUnavailable)
	{
		GameManager.Instance.CoroutineProvider(DoCheckConnection(onAvailable, onUnavailable));
	}
	#endregion

	#region Private Methods
	private IEnumerator DoCheckConnection(Action onAvailable, Action onUnavailable)
	{
		yield return null;

		Action answer = Application.internetReachability != NetworkReachability.NotReachable ? onAvailable : onUnavailable;

		if (answer != null)
		{
			answer();
		}
	}
	#endregion

	#region Callbacks
	private void OnPlayerDataLoaded()
	{
		Inventory.Load(DataProcessType.Both, OnInventoryLoaded, OnInventoryLoaded);
	}

	private void OnInventoryLoaded()
	{
		Worlds.Init(OnWorldsInitDone);
	}

	private void OnWorldsInitDone()
	{
		Achievements.Init(OnAchievementsInitDone);
	}

	private void OnAchievementsInitDone()
	{
		SaveAllLocal();

		Action onDone = _onInitDone;
		_onInitDone = null;

		if (onDone != null)
		{
			onDone();
		}
	}
	#endregion
}
