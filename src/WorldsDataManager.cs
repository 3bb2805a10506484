/// <summary>
/// Holds per-level progress for each world and level as a list of entries in memory, where an
/// entry's presence means the level is unlocked, and keeps that list in step with a local file and
/// a cloud slot. Init reads the local file and then requests the cloud slot. The load callbacks
/// merge the two lists, write the merged result back to both stores and then run the caller's
/// callback. A cloud save is done by loading the cloud again, so every cloud write follows a merge
/// in which the higher score and star rating win. Score and star updates change only the local list
/// and stay in memory until Save is called.
/// </summary>
public class WorldsDataManager {
    /// <summary>
    /// Name of the local file that holds the serialized level entries; changing it leaves earlier
    /// progress unread.
    /// </summary>
    private const string WORLDS_FILE_NAME = "WORLDSDATA.settings";

    /// <summary>
    /// Callback passed to Init; only the Init load callbacks invoke it, once the first cloud load
    /// has succeeded or failed.
    /// </summary>
    private System.Action _onDone;
    private GoogleGameServicesDataHandler _googleHandler;
    private LocalDataHandler _localHandler;

    /// <summary>
    /// Last list read from the cloud slot; each load replaces it, and after a merge it is
    /// serialized as the cloud save.
    /// </summary>
    private System.Collections.Generic.List<WorldsDataManager.WorldLevelData> _cloudData;
    /// <summary>
    /// Working set that every query and update reads: a world and level present here counts as
    /// unlocked, and an absent level reports zero score and zero stars.
    /// </summary>
    private System.Collections.Generic.List<WorldsDataManager.WorldLevelData> _localData;

    /// <summary>
    /// Both lists start empty, so any query made before Init completes reports every level as
    /// locked.
    /// </summary>
    public WorldsDataManager() {
        _googleHandler = new GoogleGameServicesDataHandler(GoogleGameServicesDataHandler.Slots.WorldSettings);
        _localHandler = new LocalDataHandler(WORLDS_FILE_NAME);
        
        _cloudData = new System.Collections.Generic.List<WorldsDataManager.WorldLevelData>();
        _localData = new System.Collections.Generic.List<WorldsDataManager.WorldLevelData>();
    }

    /// <summary>
    /// While true, Save refuses to run and cloud loads are skipped; the cloud load success and
    /// failure handlers set it back to false.
    /// </summary>
    public bool IsProcessing { get; private set; }

    /// <summary>
    /// Reads the local file synchronously first, so the merge in the success callback has local
    /// progress to compare against. It then requests the cloud slot with the Init callbacks, which
    /// end by calling onDone.
    /// </summary>
    public void Init(System.Action onDone) {
        _onDone = onDone;

        LoadFromLocal();

        _googleHandler.LoadSlot(OnInitLoadSuccess, OnInitLoadFailed);
    }

    /// <summary>
    /// LocalOnly rereads the file and stops, CloudOnly goes straight to the cloud, and any other
    /// type does both, local first. A CloudOnly load does not reread the file, so unsaved in-memory
    /// changes take part in the merge.
    /// </summary>
    public void Load(DataProcessType loadType) {
        if (loadType != DataProcessType.CloudOnly) {
            LoadFromLocal();

            if (loadType == DataProcessType.LocalOnly)
                return;
        }

        LoadFromCloud();
    }

    private void LoadFromCloud() {
        if (IsProcessing)
            return;

        IsProcessing = true;

        // The result arrives later through the load callbacks, which do the merging and saving.
        _googleHandler.LoadSlot(OnGoogleHandlerLoadSuccess, OnGoogleHandlerLoadFailed);
    }

    private void SaveToCloud() {
        _googleHandler.SaveSlot(JsonFx.Json.JsonWriter.Serialize(_cloudData.ToArray()));
    }

    /// <summary>
    /// Replaces the in-memory list with the file contents, discarding unsaved changes; a null
    /// result from the handler gives an empty list, which locks every level.
    /// </summary>
    public void LoadFromLocal() {
        WorldLevelData[] worldsData = _localHandler.LoadFile<WorldsDataManager.WorldLevelData[]>();

        if (worldsData == null) {
            _localData = new System.Collections.Generic.List<WorldLevelData>();

            return;
        }

        _localData = new System.Collections.Generic.List<WorldLevelData>(worldsData);
    }

    private void SaveToLocal() {
        _localHandler.SaveFile(_localData.ToArray());
    }

    /// <summary>
    /// LocalOnly writes the in-memory list straight to the file. Any other type starts a cloud load
    /// instead; its success callback merges and then writes both the file and the cloud, while a
    /// failed load writes nothing.
    /// </summary>
    public void Save(DataProcessType saveType) {
        if (IsProcessing) {
            UnityEngine.Debug.LogError("WorldsDataManager is still processing!");

            return;
        }

        if (saveType == DataProcessType.LocalOnly) {
            SaveToLocal();

            return;
        } else {
            Load(DataProcessType.CloudOnly);
        }
    }

    /// <summary>
    /// Only LocalOnly has an effect; other types leave both stores untouched.
    /// </summary>
    public void Delete(DataProcessType deleteType) {
        if (deleteType == DataProcessType.LocalOnly)
            DeleteLocalFile();
    }

    private void DeleteLocalFile() {
        _localHandler.DeleteFile();
    }

    /// <summary>
    /// Merges the two lists in place in two passes, matching entries by world and level. In the
    /// first pass, a level found only on this device is added to the cloud list, and for a level
    /// found on both sides, the high score and the stars each take the larger value on both sides.
    /// In the second pass, levels found only in the cloud are added to the local list, which
    /// unlocks them here.
    /// </summary>
    private void ReconcileData() {
        foreach (WorldLevelData localWorld in _localData) {
            WorldLevelData cloudWorldLevelData = _cloudData.Find(ws => ws.World == localWorld.World && ws.Level == localWorld.Level);

            if (cloudWorldLevelData == null) {
                _cloudData.Add(new WorldLevelData(localWorld.World, localWorld.Level, localWorld.HighScore, localWorld.LeaderboardScore, localWorld.LevelStars));
            } else {
                //Check if what is in the cloud is better than what we have. If it is then update the local store.
                if (localWorld.HighScore > cloudWorldLevelData.HighScore) {
                    // Example: local 800 against cloud 650 writes 800 to the cloud entry, while
                    // local 600 against cloud 650 writes 650 to the local entry; equal values
                    // change nothing.
                    cloudWorldLevelData.HighScore = localWorld.HighScore;
                } else {
                    localWorld.HighScore = cloudWorldLevelData.HighScore;
                }

                if (localWorld.LevelStars > cloudWorldLevelData.LevelStars) {
                    // Stars compare by enum order, so TwoStars beats OneStars.
                    cloudWorldLevelData.LevelStars = localWorld.LevelStars;
                } else {
                    localWorld.LevelStars = cloudWorldLevelData.LevelStars;
                }
            }
        }

        // Entries added to the cloud list in the first pass already exist locally, so this pass
        // only adds levels that were unlocked elsewhere.
        foreach (WorldLevelData cloudWorld in _cloudData) {
            // A cloud entry is itself a WorldLevel, so it can be looked up directly.
            WorldLevelData localWorldLevelData = GetWorldLevel(cloudWorld);

            if (localWorldLevelData == null) {
                _localData.Add(new WorldLevelData(cloudWorld.World, cloudWorld.Level, cloudWorld.HighScore, cloudWorld.LeaderboardScore, cloudWorld.LevelStars));
            }
        }
    }

    /// <summary>
    /// Unlocked means an entry for the world and level exists in the local list; its score and
    /// stars play no part.
    /// </summary>
    public bool IsLevelUnlocked(LevelSequence.WorldLevel worldLevel) {
        WorldLevelData worldLevelData = GetWorldLevel(worldLevel);

        if (worldLevelData == null)
            return false;

        return true;
    }

    /// <summary>
    /// A world counts as unlocked when its first level is.
    /// </summary>
    public bool IsWorldUnlocked(LevelSequence.Worlds world) {
        return IsLevelUnlocked(new LevelSequence.WorldLevel(world, LevelSequence.Levels.LevelOne));
    }

    public void UnlockWorldLevel(LevelSequence.WorldLevel worldLevel) {
        UnlockWorldLevel(worldLevel, 0);
    }

    /// <summary>
    /// Adds an entry only if none exists, so an already unlocked level keeps its stored score. A
    /// new entry starts at the given score with zero stars.
    /// </summary>
    public void UnlockWorldLevel(LevelSequence.WorldLevel worldLevel, int score) {
        WorldLevelData worldLevelData = GetWorldLevel(worldLevel);

        if (worldLevelData == null) {
            _localData.Add(new WorldLevelData(worldLevel, score));
        }
    }

    public bool UpdateHighscore(LevelSequence.WorldLevel worldLevel, int score) {
        return UpdateHighscore(worldLevel, score, false);
    }

    /// <summary>
    /// Looks only at the local list. A lower score is rejected unless forceValue is set, and an
    /// equal score is written and returns true. Example: with 600 stored, a score of 500 returns
    /// false; with forceValue it returns true and lowers the stored value to 500.
    /// </summary>
    public bool UpdateHighscore(LevelSequence.WorldLevel worldLevel, int score, bool forceValue) {
        WorldLevelData worldLevelData = _localData.Find(ws => ws.World == worldLevel.World && ws.Level == worldLevel.Level);

        if (worldLevelData == null) {
            UnityEngine.Debug.LogError(string.Format("World {0} Level {1} is not yet unlocked!", worldLevel.World, worldLevel.Level));
            return false;
        }

        if (worldLevelData.HighScore > score && !forceValue) {
            return false;
        }

        worldLevelData.HighScore = score;

        return true;
    }

    public bool UpdateLeaderboardScore(LevelSequence.WorldLevel worldLevel, int score) {
        return UpdateLeaderboardScore(worldLevel, score, false);
    }

    /// <summary>
    /// Same rules as UpdateHighscore but for the leaderboard score, which the merge in
    /// ReconcileData never compares or copies.
    /// </summary>
    public bool UpdateLeaderboardScore(LevelSequence.WorldLevel worldLevel, int score, bool forceValue) {
        WorldLevelData worldLevelData = _localData.Find(ws => ws.World == worldLevel.World && ws.Level == worldLevel.Level);

        if (worldLevelData == null) {
            UnityEngine.Debug.LogError(string.Format("World {0} Level {1} is not yet unlocked!", worldLevel.World, worldLevel.Level));
            return false;
        }

        if (worldLevelData.LeaderboardScore > score && !forceValue) {
            return false;
        }

        worldLevelData.LeaderboardScore = score;

        return true;
    }

    /// <summary>
    /// Sums the leaderboard scores of all local entries and divides by 30 using integer division,
    /// dropping the remainder: scores of 100, 200 and 50 give 350 / 30 = 11.
    /// </summary>
    public int GetLeaderboardTotalScore() {
        int score = 0;
        foreach(WorldLevelData data in _localData) {
            score += data.LeaderboardScore;
        }

        score /= 30;

        return score;
    }

    /// <summary>
    /// Stars only rise here, and there is no force option: a lower rating returns false, while an
    /// equal rating is written and returns true.
    /// </summary>
    public bool UpdateStars(LevelSequence.WorldLevel worldLevel, LevelStars levelStars) {
        WorldLevelData worldLevelData = GetWorldLevel(worldLevel);

        if (worldLevelData == null) {
            UnityEngine.Debug.LogError(string.Format("World {0} Level {1} is not yet unlocked!", worldLevel.World, worldLevel.Level));
            return false;
        }

        if (worldLevelData.LevelStars > levelStars) {
            return false;
        }

        worldLevelData.LevelStars = levelStars;

        return true;
    }

    /// <summary>
    /// Returns the first local entry with the same world and level, or null when the level is
    /// locked. UnlockWorldLevel and the merge add an entry only when no match exists, which keeps
    /// one entry per level.
    /// </summary>
    private WorldLevelData GetWorldLevel(LevelSequence.WorldLevel worldLevel) {
        return _localData.Find(ws => ws.World == worldLevel.World && ws.Level == worldLevel.Level);
    }

    /// <summary>
    /// A locked level reports 0 rather than failing, as GetLeaderboardScore and GetStars below also
    /// do.
    /// </summary>
    public int GetHighscore(LevelSequence.WorldLevel worldLevel) {
        WorldLevelData worldLevelData = GetWorldLevel(worldLevel);

        if (worldLevelData == null) {
            return 0;
        }

        return worldLevelData.HighScore;
    }

    public int GetLeaderboardScore(LevelSequence.WorldLevel worldLevel) {
        WorldLevelData worldLevelData = GetWorldLevel(worldLevel);

        if (worldLevelData == null) {
            return 0;
        }

        return worldLevelData.LeaderboardScore;
    }

    public LevelStars GetStars(LevelSequence.WorldLevel worldLevel) {
        WorldLevelData worldLevelData = GetWorldLevel(worldLevel);

        if (worldLevelData == null) {
            return LevelStars.ZeroStars;
        }

        return worldLevelData.LevelStars;
    }

    /// <summary>
    /// Counts the world's three-star levels in the local list and increments a tier only when the
    /// count is exactly 5, 10 or 15. For example, 10 in Temple increments ThePerfectPyramid2, while
    /// 11 increments nothing. Only Temple and RockyCaves have tiers.
    /// </summary>
    public void NumberOfThreeStarsInWorldAchievement(LevelSequence.Worlds world) {
        int numberOfThreeStars = 0;

        foreach (WorldLevelData worldLevelData in _localData) {
            if (worldLevelData.World == world && worldLevelData.LevelStars == LevelStars.ThreeStars) {
                numberOfThreeStars++;
            }
        }

        if (world == LevelSequence.Worlds.Temple) {
            if (numberOfThreeStars == 5) {
                DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ThePerfectPyramid1);
            } else if (numberOfThreeStars == 10) {
                DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ThePerfectPyramid2);
            } else if (numberOfThreeStars == 15) {
                DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ThePerfectPyramid3);
            }
        } else if (world == LevelSequence.Worlds.RockyCaves) {
            if (numberOfThreeStars == 5) {
                DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ThePerfectMine1);
            } else if (numberOfThreeStars == 10) {
                DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ThePerfectMine2);
            } else if (numberOfThreeStars == 15) {
                DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.ThePerfectMine3);
            }
        }
    }

    private int NumberOfThreeStarsInCave() {
        return 0;
    }

    #region Callbacks

    /// <summary>
    /// First cloud load: merges and saves through the shared success handler, then signals the
    /// caller.
    /// </summary>
    private void OnInitLoadSuccess(string jsonData) {
        OnGoogleHandlerLoadSuccess(jsonData);

        if (_onDone != null) {
            _onDone();
        }
    }

    /// <summary>
    /// Logs the error and, when the slot was found empty, writes an empty list to it; a load that
    /// failed for another reason, such as a network error, leaves the cloud slot as it is. No merge
    /// runs, so the local list stays as it was read from the file when onDone is called.
    /// </summary>
    private void OnInitLoadFailed(string error) {
        UnityEngine.Debug.Log(string.Format("Worlds data failed to load: {0}", error));

        //Force it to create a new game saves when it cannot find one.
        _cloudData = new System.Collections.Generic.List<WorldLevelData>();

        if (_googleHandler.IsSlotEmpty)
            SaveToCloud();

        if (_onDone != null) { 
            _onDone();
        }
    }

    /// <summary>
    /// Parses the slot's JSON into entries and merges them with the local list. It then writes the
    /// merged result to the file and then to the cloud, so both stores hold the same levels
    /// afterwards.
    /// </summary>
    private void OnGoogleHandlerLoadSuccess(string jsonData) {
        JsonFx.Json.JsonReader reader = new JsonFx.Json.JsonReader(jsonData);
        WorldLevelData[] worldLevelData = reader.Deserialize<WorldLevelData[]>();

        _cloudData = new System.Collections.Generic.List<WorldLevelData>(worldLevelData);

        ReconcileData();

        SaveToLocal();
        SaveToCloud();

        IsProcessing = false;
    }

    /// <summary>
    /// Clears the cloud list and logs the error; the local list and both stores are left as they
    /// were.
    /// </summary>
    private void OnGoogleHandlerLoadFailed(string error) {
        UnityEngine.Debug.LogError(string.Format("An Error has occured when getting Worlds data from the Cloud: {0}", error));

        _cloudData = new System.Collections.Generic.List<WorldLevelData>();
                
        IsProcessing = false;
    }

    #endregion

    /// <summary>
    /// One saved record per world and level: World and Level come from the base class, and the
    /// three properties below hold the progress for that level.
    /// </summary>
    [System.Serializable]
    public class WorldLevelData : LevelSequence.WorldLevel {

        /// <summary>
        /// The shorter constructors all forward to the five-argument one, with missing scores set
        /// to 0 and missing stars set to ZeroStars.
        /// </summary>
        public WorldLevelData() : this(LevelSequence.Worlds.None, LevelSequence.Levels.None, 0, 0, WorldsDataManager.LevelStars.ZeroStars) { }
        public WorldLevelData(LevelSequence.WorldLevel worldLevel) : this(worldLevel.World, worldLevel.Level, 0, 0) { }
        public WorldLevelData(LevelSequence.WorldLevel worldLevel, int highScore) : this(worldLevel.World, worldLevel.Level, highScore, 0) { }
        public WorldLevelData(LevelSequence.WorldLevel worldLevel, int highScore, int leaderboardScore) : this(worldLevel.World, worldLevel.Level, highScore, leaderboardScore) { }
        public WorldLevelData(LevelSequence.WorldLevel worldLevel, int highScore, int leaderboardScore, LevelStars levelStars) : this(worldLevel.World, worldLevel.Level, highScore, leaderboardScore, levelStars) { }
        public WorldLevelData(LevelSequence.Worlds world, LevelSequence.Levels level) : this(world, level, 0, 0, WorldsDataManager.LevelStars.ZeroStars) { }
        public WorldLevelData(LevelSequence.Worlds world, LevelSequence.Levels level, int highScore) : this(world, level, highScore, 0, WorldsDataManager.LevelStars.ZeroStars) { }
        public WorldLevelData(LevelSequence.Worlds world, LevelSequence.Levels level, int highScore, int leaderboardScore) : this(world, level, highScore, leaderboardScore, WorldsDataManager.LevelStars.ZeroStars) { }
        public WorldLevelData(LevelSequence.Worlds world, LevelSequence.Levels level, int highScore, int leaderboardScore, LevelStars levelStars) : base(world, level) {
            HighScore = highScore;
            LeaderboardScore = leaderboardScore;
            LevelStars = levelStars;
        }

        public int HighScore { get; set; }
        public int LeaderboardScore { get; set; }
        public LevelStars LevelStars { get; set; }
    }

    /// <summary>
    /// Order matters here: the comparisons in UpdateStars and the merge use the underlying values 0
    /// to 3.
    /// </summary>
    public enum LevelStars {
        ZeroStars,
        OneStars,
        TwoStars,
        ThreeStars
    }
}
