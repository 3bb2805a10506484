using UnityEngine;
using Achievement = AchievementsManager.Achievement;

public class UISaveMeDialogHandler : MonoBehaviour
{
	public UIButton _saveMe;
	public UILabel _scarabReviveCostLabel;

	// private variable
	private int			_reviveCost;
	private bool		_isVideoProcessing;

	// Button Press handlers
	public void UseScarabs()
	{
		if(DataManager.Instance.Inventory.SetItemUsed(InventoryDataManager.Items.Scarab, _reviveCost))
		{
			if (GameManager.Instance.PauseGame.IsPaused)
			{
				GameManager.Instance.PauseGame.Unpause();
			}
			HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("SaveMe", "Scarabs", string.Empty, 1);
			// Tracking for scarabs spent
			HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("SaveMe", "Scarabs", "Amount Scarabs", _reviveCost);
			// Save the inventory to make sure that when the user quits, he will have lost the scabs
			DataManager.Instance.Inventory.Save(DataProcessType.LocalOnly);
			GameManager.Instance.Player.GetComponent<PlayerHitPoints>().RevivePlayer();
			DataManager.Instance.Achievements.IncrementAchievement(Achievement.Resurrect, null);
			Destroy(gameObject);
		}
		else
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Not enough scarabs available.", "Ok", string.Empty, false, null, null);
		}
	}

	public void WatchAdvert()
	{
		// If another video is being show, then return
		if (_isVideoProcessing)
		{
			return;
		}
		// Set this flag so we do not handle any events while a video is processing
		_isVideoProcessing = true;
		// Show the activity indicator
		GameManager.Instance.UIContoller.ShowActivityIndicator();
		// Then check with the DataManager if connection exists
		DataManager.Instance.CheckConnection(OnConnectionAvailable, OnConnectionUnavailable);
	}

	public void UseElixirOfLife()
	{
		// If we have elixirs, then use them and revive the player, else show the store
		if (DataManager.Instance.Inventory.SetItemUsed(InventoryDataManager.Items.ElixirOfLife, 1))
		{
			if (GameManager.Instance.PauseGame.IsPaused)
			{
				GameManager.Instance.PauseGame.Unpause();
			}
			HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("SaveMe", "ElixirOfLife", string.Empty, 1);
			// Save the inventory to make sure that when the user quits, he will have lost the elixir
			DataManager.Instance.Inventory.Save(DataProcessType.LocalOnly);
			GameManager.Instance.Player.GetComponent<PlayerHitPoints>().RevivePlayer();
			DataManager.Instance.Achievements.IncrementAchievement(Achievement.Resurrect, null);
			Destroy(gameObject);
		}
		else
		{
			GameManager.Instance.UIContoller.ShowStore(null);
		}
	}

	public void RestartLevel()
	{
		GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Are you sure you want to restart this level?", "Restart", "Cancel", false, OnRestartButtonPressed, null);
	}

	// Private functions
	private bool CheckErrors()
	{
		if (_scarabReviveCostLabel == null)
		{
			Debug.LogError(string.Format("Scarab label is null in gameObject: {0}", gameObject.name));
			return true;
		}
		return false;
	}
	
	// Unity callback functions

	protected void OnEnable()
	{
		// Error checking
		if (CheckErrors())
		{
			return;
		}
		// Set the scarab cost for revive
		_reviveCost = GameManager.Instance.LevelProperties.ReviveCost;
		_scarabReviveCostLabel.text = _reviveCost.ToString();

		// If user has already watched the save me advert, then disable the button
		if (GameManager.Instance.LevelProperties.SaveAdvertWatched)
		{
			_saveMe.isEnabled = false;
		}

	}

	protected void OnRestartButtonPressed()
	{
		if (GameManager.Instance.PauseGame.IsPaused)
		{
			GameManager.Instance.PauseGame.Unpause();
		}
		GameManager.Instance.LevelSequence.ReloadLevel();
		Destroy(gameObject);
	}

	// internal callback functions

	// Callback that indicates that we can show an advert now
	private void OnConnectionAvailable()
	{
		AdvertManager.Instance.ShowSaveMeAd(OnSaveMeAdvertShown);
	}

	// Callback that indicates that we cannot show an advert
	private void OnConnectionUnavailable()
	{
		_isVideoProcessing = false;
		// Hide the Hour Glass
		GameManager.Instance.UIContoller.HideActivityIndicator();
		GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Internet connection is unavailable.", "Ok", string.Empty, false, null, null);
	}

	// Callback after a SaveMe Advert is shown or not
	// Called only if connection was available
	private void OnSaveMeAdvertShown(bool watchedVideo)
	{
		_isVideoProcessing = false;
		// Hide the Hour Glass
		GameManager.Instance.UIContoller.HideActivityIndicator();
		if (watchedVideo)
		{
			if (GameManager.Instance.PauseGame.IsPaused)
			{
				GameManager.Instance.PauseGame.Unpause();
			}
			GameManager.Instance.Player.GetComponent<PlayerHitPoints>().RevivePlayer();
			DataManager.Instance.Achievements.IncrementAchievement(Achievement.Resurrect, null);
			GameManager.Instance.LevelProperties.SaveAdvertWatched = true;
			HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("SaveMe", "WatchAdvert", string.Empty, 1);
			Destroy(gameObject);
		}
		else
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Video is not available, please try again later.", "Ok", string.Empty, false, null, null);
		}
	}
}
