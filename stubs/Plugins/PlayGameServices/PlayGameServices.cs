// Stand-in for the Google Play Game Services plugin (PlayGameServices, GPGManager, GPGAchievementMetadata):
// plain sign-in that succeeds with a local player id, cloud keys kept as files under persistentDataPath,
// achievements kept in memory from a small table of the game's achievement ids. Events are raised synchronously.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GPGAchievementMetadata
{
	public string achievementId;
	public string name;
	public string achievementDescription;
	public int type;			// 0 standard, 1 incremental
	public int state;			// 0 unlocked, 1 revealed, 2 hidden
	public int completedSteps;
	public int numberOfSteps;

	internal GPGAchievementMetadata Copy() { return (GPGAchievementMetadata)MemberwiseClone(); }
}

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action<int, string> loadCloudDataForKeySucceededEvent;
	public static event Action<string> loadCloudDataForKeyFailedEvent;
	public static event Action<int, string> updateCloudDataForKeySucceededEvent;
	public static event Action<string> updateCloudDataForKeyFailedEvent;
	public static event Action<string, bool> unlockAchievementSucceededEvent;
	public static event Action<string, string> unlockAchievementFailedEvent;
	public static event Action<string, bool> incrementAchievementSucceededEvent;
	public static event Action<string, string> incrementAchievementFailedEvent;
	public static event Action reloadDataSucceededEvent;

	internal static void Raise<T>(Action<T> e, T a) { if (e != null) e(a); }
	internal static void Raise<T, U>(Action<T, U> e, T a, U b) { if (e != null) e(a, b); }

	internal static void AuthenticationSucceeded(string id) { Raise(authenticationSucceededEvent, id); }
	internal static void LoadSucceeded(int key, string data) { Raise(loadCloudDataForKeySucceededEvent, key, data); }
	internal static void LoadFailed(string error) { Raise(loadCloudDataForKeyFailedEvent, error); }
	internal static void UpdateSucceeded(int key, string data) { Raise(updateCloudDataForKeySucceededEvent, key, data); }
	internal static void UpdateFailed(string error) { Raise(updateCloudDataForKeyFailedEvent, error); }
	internal static void UnlockSucceeded(string id, bool newly) { Raise(unlockAchievementSucceededEvent, id, newly); }
	internal static void UnlockFailed(string id, string error) { Raise(unlockAchievementFailedEvent, id, error); }
	internal static void IncrementSucceeded(string id, bool newly) { Raise(incrementAchievementSucceededEvent, id, newly); }
	internal static void IncrementFailed(string id, string error) { Raise(incrementAchievementFailedEvent, id, error); }
	internal static void ReloadSucceeded() { if (reloadDataSucceededEvent != null) reloadDataSucceededEvent(); }
}

public static class PlayGameServices
{
	public const string LocalPlayerId = "local-player";

	static bool _signedIn;
	static List<GPGAchievementMetadata> _achievements;
	static readonly Dictionary<int, string> _stateData = new Dictionary<int, string>();

	// id, name (without "_ID": a tier's name ends in its number, as the achievements screen reads it), steps (0 = standard achievement)
	static readonly object[] Table = {
		"CgkIrZng8aUNEAIQAg", "GOLDRUSH_1_ID", 100, "CgkIrZng8aUNEAIQAw", "GOLDRUSH_2_ID", 1000, "CgkIrZng8aUNEAIQBA", "GOLDRUSH_3_ID", 10000,
		"CgkIrZng8aUNEAIQBQ", "SPIKED_ID", 0,
		"CgkIrZng8aUNEAIQBw", "THE_PERFECT_PYRAMID_1_ID", 0, "CgkIrZng8aUNEAIQCA", "THE_PERFECT_PYRAMID_2_ID", 0, "CgkIrZng8aUNEAIQCQ", "THE_PERFECT_PYRAMID_3_ID", 0,
		"CgkIrZng8aUNEAIQCg", "PUNISHER_1_ID", 10, "CgkIrZng8aUNEAIQCw", "PUNISHER_2_ID", 25, "CgkIrZng8aUNEAIQDA", "PUNISHER_3_ID", 50,
		"CgkIrZng8aUNEAIQDQ", "FLAMING_PHERO_ID", 0, "CgkIrZng8aUNEAIQDg", "CRUSHING_BLOW", 0,
		"CgkIrZng8aUNEAIQEg", "SNAKE_SMASH_1_ID", 10, "CgkIrZng8aUNEAIQEw", "SNAKE_SMASH_2_ID", 25, "CgkIrZng8aUNEAIQFA", "SNAKE_SMASH_3_ID", 50,
		"CgkIrZng8aUNEAIQFQ", "SPEEDY_ID", 0, "CgkIrZng8aUNEAIQFg", "WHOOPSY_ID", 0, "CgkIrZng8aUNEAIQFw", "I_GOT_THE_POWER_ID", 0, "CgkIrZng8aUNEAIQGA", "PHOTO_FINISH_ID", 0,
		"CgkIrZng8aUNEAIQGQ", "POWER_PUNCH_1_ID", 10, "CgkIrZng8aUNEAIQGg", "POWER_PUNCH_2_ID", 25, "CgkIrZng8aUNEAIQGw", "POWER_PUNCH_3_ID", 50,
		"CgkIrZng8aUNEAIQHA", "A_FAMILIAR_FACE_1_ID", 0, "CgkIrZng8aUNEAIQHQ", "A_FAMILIAR_FACE_2_ID", 0, "CgkIrZng8aUNEAIQHg", "A_FAMILIAR_FACE_3_ID", 0,
		"CgkIrZng8aUNEAIQHw", "EL_DOUBLE_ID", 0, "CgkIrZng8aUNEAIQIQ", "SNEAKY_SNAPPER_ID", 0,
		"CgkIrZng8aUNEAIQIg", "SUIT_UP_1_ID", 1, "CgkIrZng8aUNEAIQIw", "SUIT_UP_2_ID", 2, "CgkIrZng8aUNEAIQJA", "SUIT_UP_3_ID", 4,
		"CgkIrZng8aUNEAIQJQ", "SHOW_STOPPER_1_ID", 10, "CgkIrZng8aUNEAIQJg", "SHOW_STOPPER_2_ID", 25, "CgkIrZng8aUNEAIQJw", "SHOW_STOPPER_3_ID", 50,
		"CgkIrZng8aUNEAIQKA", "THE_GREAT_TEMPLE_ESCAPE_ID", 0, "CgkIrZng8aUNEAIQKQ", "RESURRECT_ID", 0, "CgkIrZng8aUNEAIQKw", "HOLY_SMOKES_ID", 0,
		"CgkIrZng8aUNEAIQMA", "BUNGEE_MUMMY_ID", 0,
		"CgkIrZng8aUNEAIQMQ", "THE_PERFECT_MINE_1_ID", 0, "CgkIrZng8aUNEAIQMg", "THE_PERFECT_MINE_2_ID", 0, "CgkIrZng8aUNEAIQMw", "THE_PERFECT_MINE_3_ID", 0,
		"CgkIrZng8aUNEAIQNA", "BANDIT_BASH_ID", 0, "CgkIrZng8aUNEAIQNg", "PRINT_IT_PHERO_ID", 0, "CgkIrZng8aUNEAIQNQ", "PRINT_IT_MADU_ID", 0,
	};

	/// <summary>Host/test hook: while set, cloud loads fail with this error, as on a lost connection.</summary>
	public static string LoadError;

	/// <summary>Host/test hook: signs out, forgets pending cloud data and relocks every achievement.</summary>
	public static void Reset()
	{
		_signedIn = false;
		LoadError = null;
		_achievements = null;
		_stateData.Clear();
	}

	static List<GPGAchievementMetadata> Achievements
	{
		get
		{
			if (_achievements == null)
			{
				_achievements = new List<GPGAchievementMetadata>();
				// Kept last first, so a set's higher tiers come before its lower ones (see getAllAchievementMetadata).
				for (int i = Table.Length - 3; i >= 0; i -= 3)
				{
					int steps = (int)Table[i + 2];
					// The description is the table's constant name as it stands, a fixed text
					// where the plugin returns the description configured for the achievement.
					_achievements.Add(new GPGAchievementMetadata { achievementId = (string)Table[i], name = ((string)Table[i + 1]).Replace("_ID", ""), achievementDescription = (string)Table[i + 1],
						type = steps > 0 ? 1 : 0, state = 1, numberOfSteps = steps });
				}
			}
			return _achievements;
		}
	}

	static GPGAchievementMetadata Find(string id)
	{
		return Achievements.Find(a => a.achievementId == id);
	}

	static string CloudFile(int key)
	{
		return Path.Combine(Application.persistentDataPath, "cloud_" + key + ".dat");
	}

	#region Sign-in

	/// <summary>
	/// The body is empty: every argument is ignored and nothing is set up, unlike the plugin, so
	/// authenticate works without calling this first.
	/// </summary>
	public static void init(string clientId, bool requestAppStateScope, bool fetchMetadataAfterAuthentication, bool pauseUnityWhileShowingFullScreenViews)
	{
	}

	public static void authenticate()
	{
		_signedIn = true;
		GPGManager.AuthenticationSucceeded(LocalPlayerId);
	}

	public static bool isSignedIn()
	{
		return _signedIn;
	}

	public static void signOut()
	{
		_signedIn = false;
	}

	#endregion

	#region Achievements

	/// <summary>
	/// This only logs, where the plugin opens the Play Games achievements screen.
	/// </summary>
	public static void showAchievements()
	{
		Debug.Log("PlayGameServices: showAchievements");
	}

	/// <summary>The unlocked achievements first, then the others, last first within each group: the achievements
	/// screen then offers a set's lowest unclaimed reached tier, or shows the progress of its next tier.</summary>
	public static List<GPGAchievementMetadata> getAllAchievementMetadata()
	{
		List<GPGAchievementMetadata> listed = Achievements.FindAll(a => a.state == 0);
		listed.AddRange(Achievements.FindAll(a => a.state != 0));
		return listed.ConvertAll(a => a.Copy());
	}

	/// <summary>
	/// Nothing is fetched; the success event is raised at once, where the plugin reloads the data
	/// from Play Games before answering.
	/// </summary>
	public static void reloadAchievementAndLeaderboardData()
	{
		GPGManager.ReloadSucceeded();
	}

	/// <summary>
	/// showsCompletionNotification is ignored, and no completion notification is shown as the
	/// plugin would show one.
	/// </summary>
	public static void unlockAchievement(string achievementId, bool showsCompletionNotification = true)
	{
		GPGAchievementMetadata a = Find(achievementId);
		if (a == null || !_signedIn)
		{
			GPGManager.UnlockFailed(achievementId, a == null ? "unknown achievement" : "not signed in");
			return;
		}
		bool newly = a.state != 0;
		a.state = 0;
		a.completedSteps = a.numberOfSteps;
		GPGManager.UnlockSucceeded(achievementId, newly);
	}

	public static void incrementAchievement(string achievementId, int numSteps)
	{
		GPGAchievementMetadata a = Find(achievementId);
		if (a == null || !_signedIn)
		{
			GPGManager.IncrementFailed(achievementId, a == null ? "unknown achievement" : "not signed in");
			return;
		}
		bool newly = false;
		if (a.state != 0)
		{
			a.completedSteps = Math.Min(a.numberOfSteps, a.completedSteps + numSteps);
			if (a.completedSteps >= a.numberOfSteps)
			{
				a.state = 0;
				newly = true;
			}
		}
		GPGManager.IncrementSucceeded(achievementId, newly);
	}

	#endregion

	#region Cloud data

	public static void setStateData(string data, int key)
	{
		_stateData[key] = data;
	}

	public static void updateCloudDataForKey(int key)
	{
		string data;
		if (!_stateData.TryGetValue(key, out data))
		{
			GPGManager.UpdateFailed("no state data set for key " + key);
			return;
		}
		File.WriteAllText(CloudFile(key), data);
		GPGManager.UpdateSucceeded(key, data);
	}

	/// <summary>
	/// useRemoteData is ignored, and both values read the same local file.
	/// </summary>
	public static void loadCloudDataForKey(int key, bool useRemoteData)
	{
		string file = CloudFile(key);
		string data = File.Exists(file) ? File.ReadAllText(file) : null;
		if (LoadError != null)
			GPGManager.LoadFailed(LoadError);
		else
			GPGManager.LoadSucceeded(key, data);
	}

	public static void deleteCloudDataForKey(int key, bool useRemoteData)
	{
		_stateData.Remove(key);
		File.Delete(CloudFile(key));
	}

	#endregion
}
