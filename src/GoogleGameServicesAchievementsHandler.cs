/*
 * Unlocks, increments and lists achievements through Google Play Game Services. The result of a
 * request reaches the callbacks given for that achievement; both pass the achievement id.
 */
using System;
using System.Collections.Generic;

public class GoogleGameServicesAchievementsHandler
{
	private Dictionary<string, Action<string>> _onSucceeded = new Dictionary<string, Action<string>>();
	private Dictionary<string, Action<string>> _onFailed = new Dictionary<string, Action<string>>();

	public GoogleGameServicesAchievementsHandler()
	{
		GPGManager.unlockAchievementSucceededEvent += OnAchievementSucceeded;
		GPGManager.unlockAchievementFailedEvent += OnAchievementFailed;
		GPGManager.incrementAchievementSucceededEvent += OnAchievementSucceeded;
		GPGManager.incrementAchievementFailedEvent += OnAchievementFailed;
	}

	public List<GPGAchievementMetadata> GetAllAchievementMetadata()
	{
		return PlayGameServices.getAllAchievementMetadata();
	}

	public void UnlockAchievement(string achievementID, Action<string> onSuccess, Action<string> onFailed)
	{
		_onSucceeded[achievementID] = onSuccess;
		_onFailed[achievementID] = onFailed;
		PlayGameServices.unlockAchievement(achievementID, true);
	}

	public void IncrementAchievement(string achievementID, int numSteps, Action<string> onSuccess, Action<string> onFailed)
	{
		_onSucceeded[achievementID] = onSuccess;
		_onFailed[achievementID] = onFailed;
		PlayGameServices.incrementAchievement(achievementID, numSteps);
	}

	public void ReloadAchievements()
	{
		PlayGameServices.reloadAchievementAndLeaderboardData();
	}

	#region Callbacks

	private void OnAchievementSucceeded(string achievementID, bool newlyUnlocked)
	{
		Report(achievementID, _onSucceeded);
	}

	private void OnAchievementFailed(string achievementID, string error)
	{
		UnityEngine.Debug.LogWarning(string.Format("Achievement {0} failed: {1}", achievementID, error));
		Report(achievementID, _onFailed);
	}

	/// <summary>
	/// Ignores ids this handler did not ask about, and forgets both callbacks once one has run.
	/// </summary>
	private void Report(string achievementID, Dictionary<string, Action<string>> callbacks)
	{
		Action<string> callback;
		if (!callbacks.TryGetValue(achievementID, out callback))
			return;

		_onSucceeded.Remove(achievementID);
		_onFailed.Remove(achievementID);

		if (callback != null)
			callback(achievementID);
	}

	#endregion
}
