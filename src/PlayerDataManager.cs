/*
 * The player's record: user name, leaderboard high score, leaderboard entry id, whether a Parse
 * account was made, and the achievements whose prize was claimed. Kept in a local file and a cloud
 * slot. A cloud load merges the two sides (claims from either side count, the higher score wins,
 * a missing name or id is filled in) and writes the result back to both.
 */
using System;
using System.Collections.Generic;

public class PlayerDataManager
{
	private const string PLAYER_DATA_FILE_NAME = "PLAYERDATA.settings";

	private LocalDataHandler _localHandler;
	private GoogleGameServicesDataHandler _googleHandler;
	private PlayerData _data;
	private Action _onLoadSuccess;
	private Action _onLoadFailed;

	public PlayerDataManager()
	{
		_localHandler = new LocalDataHandler(PLAYER_DATA_FILE_NAME);
		_googleHandler = new GoogleGameServicesDataHandler(GoogleGameServicesDataHandler.Slots.PlayerData);
		_data = new PlayerData();
	}

	#region Properties
	public int Highscore
	{
		get { return _data.Highscore; }
	}

	public bool ParseAccountCreated
	{
		get { return _data.ParseAccountCreated; }
	}
	#endregion

	#region Public Methods
	public void SetUsername(string username)
	{
		_data.Username = username;
	}

	public void SetHighscore(int highscore)
	{
		_data.Highscore = highscore;
	}

	public void SetLeaderboardFieldID(string leaderboardFieldID)
	{
		_data.LeaderboardFieldID = leaderboardFieldID;
	}

	public void SetParseAccountCreated(bool created)
	{
		_data.ParseAccountCreated = created;
	}

	public bool IsAchievementClaimed(AchievementsManager.Achievement achievement)
	{
		return _data.ClaimedAchievements.Contains(achievement);
	}

	public void SetAchievementClaimed(AchievementsManager.Achievement achievement)
	{
		if (!IsAchievementClaimed(achievement))
			_data.ClaimedAchievements.Add(achievement);
	}

	/// <summary>
	/// LocalOnly rereads the file and succeeds at once; CloudOnly merges in the cloud slot; Both does
	/// the file, then the cloud. Only the cloud load can fail.
	/// </summary>
	public void Load(DataProcessType loadType, Action onSuccess, Action onFailed)
	{
		if (loadType != DataProcessType.CloudOnly)
		{
			_data = _localHandler.LoadFile<PlayerData>() ?? new PlayerData();

			if (loadType == DataProcessType.LocalOnly)
			{
				if (onSuccess != null)
					onSuccess();
				return;
			}
		}

		_onLoadSuccess = onSuccess;
		_onLoadFailed = onFailed;
		_googleHandler.LoadSlot(OnCloudLoadSuccess, OnCloudLoadFailed);
	}

	public void Save(DataProcessType saveType)
	{
		if (saveType != DataProcessType.CloudOnly)
			_localHandler.SaveFile(_data);

		if (saveType != DataProcessType.LocalOnly)
			_googleHandler.SaveSlot(JsonFx.Json.JsonWriter.Serialize(_data));
	}
	#endregion

	#region Callbacks
	private void OnCloudLoadSuccess(string jsonData)
	{
		PlayerData cloudData = new JsonFx.Json.JsonReader(jsonData).Deserialize<PlayerData>();

		foreach (AchievementsManager.Achievement achievement in cloudData.ClaimedAchievements)
			SetAchievementClaimed(achievement);

		_data.Highscore = Math.Max(_data.Highscore, cloudData.Highscore);
		_data.ParseAccountCreated |= cloudData.ParseAccountCreated;

		if (string.IsNullOrEmpty(_data.Username))
			_data.Username = cloudData.Username;

		if (string.IsNullOrEmpty(_data.LeaderboardFieldID))
			_data.LeaderboardFieldID = cloudData.LeaderboardFieldID;

		Save(DataProcessType.Both);

		if (_onLoadSuccess != null)
			_onLoadSuccess();
	}

	private void OnCloudLoadFailed(string error)
	{
		UnityEngine.Debug.Log(string.Format("Player data failed to load from the cloud: {0}", error));

		if (_onLoadFailed != null)
			_onLoadFailed();
	}
	#endregion

	/// <summary>
	/// The saved form of the record.
	/// </summary>
	[Serializable]
	public class PlayerData
	{
		public string Username = string.Empty;
		public int Highscore;
		public string LeaderboardFieldID = string.Empty;
		public bool ParseAccountCreated;
		public List<AchievementsManager.Achievement> ClaimedAchievements = new List<AchievementsManager.Achievement>();
	}
}
