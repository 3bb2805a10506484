/*
 * One row of the achievements list. SetAchievementItem fills the labels, progress slider, prize,
 * lock or claim button and pyramid icons. ClaimButton starts a claim that runs through callbacks:
 * a connection check, then a cloud load of player data. After that, either an in-game prize is
 * granted, saved and announced, or a 3D-printable prize needs a stored email and a reward request
 * before the same refresh and save. _isClaiming stays set until one of the ending callbacks clears
 * it, so a second press in between only logs a warning.
 */
using UnityEngine;
using HoneyTracks;

public class UIAchievementsItem : MonoBehaviour
{
	public UILabel _achievementTitle;
	public UILabel _achievementDescription;
	public UISlider _achievementSlider;
	public UILabel _achievementProgress;
	public UISprite _prizeIcon;
	public UILabel _achievementPrizeCount;
	public UISprite _achievementIcon;
	public UISprite _lock;
	public GameObject _claimButton;
	public GameObject _pyramidLeft;
	public GameObject _pyramidRight;
	public GameObject _pyramidMiddle;

	private AchievementsManager.Achievement _currentAchievement;
	private bool _isClaiming;

	private bool IsClaiming
	{
		get{ return _isClaiming; }
	}

	/// <summary>
	/// Grey tint applied to the icon of a locked achievement.
	/// </summary>
	private Color lockedColor = new Color(0.55f,0.55f,0.55f);

	/// <summary>
	/// show claim button if this achievement is complete
	/// </summary>
	public void ClaimButton()
	{
		if(IsClaiming)
		{
			Debug.LogWarning(string.Format (
				"Prize for achievement {0} is currently being claimed.", _currentAchievement));
			return;
		}

		GameManager.Instance.UIContoller.ShowActivityIndicator();
		_isClaiming = true;

		// The claim continues in OnConnectionAvaiable or OnConnectionUnavaiable, with _isClaiming
		// still set.
		DataManager.Instance.CheckConnection(OnConnectionAvaiable, OnConnectionUnavaiable);				
	}

	/// <summary>
	/// Sets the achievement item.
	/// </summary>
	/// <param name="achievement">Achievement.</param>
	/// <param name="title">Title.</param>
	/// <param name="description">Description.</param>
	/// <param name="completedSteps">Completed steps.</param>
	/// <param name="numberOfSteps">Number of steps.</param>
	/// <param name="prizeIconName">Prize icon.</param>
	/// <param name="prizeCount">Prize count.</param>
	/// <param name="pyramids">Pyramids.</param>
	/// <param name="state">Achievement state.</param>
	public void SetAchievementItem(AchievementsManager.Achievement achievement, string title, string description, 
		int completedSteps, int numberOfSteps, string prizeIconName, int prizeCount, 
		int pyramids, AchievementsManager.AchievementState state)
	{
		if (ErrorCheck())
		{
			return;
		}

		_currentAchievement = achievement;
		_achievementTitle.text = title;
		_achievementDescription.text = description;

		// Zero steps hides the slider and its label, which also avoids dividing by zero. Otherwise
		// progress is the fraction of steps done, so 3 of 4 gives 0.75 and the text 3/4.
		if(numberOfSteps == 0)
		{
			_achievementSlider.gameObject.SetActive(false);
			_achievementProgress.gameObject.SetActive(false);
		}
		else
		{
			_achievementSlider.value = (float)completedSteps/numberOfSteps;
			_achievementProgress.text = string.Format("{0}/{1}", completedSteps, numberOfSteps);
		}

		// Nothing here switches the lock, grey tint or claim button back off, so each call expects
		// a freshly instantiated item, as UpdateAchievements provides.
		if (state == AchievementsManager.AchievementState.Locked)
		{
			_achievementIcon.color = lockedColor;
			_lock.gameObject.SetActive(true);
		}
		else if (state == AchievementsManager.AchievementState.Unclaimed)
		{
			_claimButton.SetActive(true);
		}

		_prizeIcon.spriteName = prizeIconName;
		_achievementPrizeCount.text = prizeCount.ToString();

		// The icons light left first, then right, then middle; any value outside 0 to 3 hides all
		// three, like 0.
		switch(pyramids)
		{
		case 0:
			_pyramidLeft.SetActive(false);
			_pyramidRight.SetActive(false);
			_pyramidMiddle.SetActive(false);
			break;
			
		case 1:
			_pyramidLeft.SetActive(true);
			_pyramidRight.SetActive(false);
			_pyramidMiddle.SetActive(false);
			break;
			
		case 2:
			_pyramidLeft.SetActive(true);
			_pyramidRight.SetActive(true);
			_pyramidMiddle.SetActive(false);
			break;
			
		case 3:
			_pyramidLeft.SetActive(true);
			_pyramidRight.SetActive(true);
			_pyramidMiddle.SetActive(true);
			break;
		default:
			_pyramidLeft.SetActive(false);
			_pyramidRight.SetActive(false);
			_pyramidMiddle.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Checks for errors before rendering achievement items
	/// </summary>
	private bool ErrorCheck()
	{
		// Checks the six display references in order and stops at the first missing one after
		// logging it; SetAchievementItem then leaves the item unfilled.
		if(_achievementTitle == null)
		{
			Debug.LogError(string.Format("Achievement Title in gameobject {0} cannot be null!", gameObject.name));
			return true;
		}		
		if(_achievementDescription == null)
		{
			Debug.LogError(string.Format("Achievement Description in gameobject {0} cannot be null!", gameObject.name));
			return true;
		}		
		if(_achievementSlider == null)
		{
			Debug.LogError(string.Format("Achievement Slider in gameobject {0} cannot be null!", gameObject.name));
			return true;
		}		
		if(_achievementProgress == null)
		{
			Debug.LogError(string.Format("Achievement progress label in gameobject {0} cannot be null!", gameObject.name));
			return true;
		}
		if(_prizeIcon == null)
		{
			Debug.LogError(string.Format("Achievement prize Icon in gameobject {0} cannot be null!", gameObject.name));
			return true;
		}
		if(_achievementPrizeCount == null)
		{
			Debug.LogError(string.Format("Achievement prize count in gameobject {0} cannot be null!", gameObject.name));
			return true;
		}

		return false;
	}

	private void OnConnectionAvaiable()
	{
		// Cloud-only load; OnLoadSuccess then tests the claimed flag on the reloaded data.
		DataManager.Instance.PlayerData.Load(DataProcessType.CloudOnly, OnLoadSuccess, OnLoadFailed);
	}

	private void OnConnectionUnavaiable()
	{
		GameManager.Instance.UIContoller.HideActivityIndicator();
		_isClaiming = false;
		GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
		                                            "Internet connection is unavailable. Please connect to the internet to claim your prize!",
		                                            "Ok", string.Empty, false, null, null);
	}

	private void OnLoadSuccess()
	{		
		// If the loaded data already marks this achievement as claimed, the claim ends with a
		// dialog and nothing is granted.
		if (DataManager.Instance.PlayerData.IsAchievementClaimed(_currentAchievement))
		{
			GameManager.Instance.UIContoller.HideActivityIndicator();
			_isClaiming = false;
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
			                                            "Achievement has been already claimed!",
			                                            "Ok", string.Empty, false,null, null);
			return;
		}

		// The prize is added and the achievement is marked claimed before the switch, so both
		// branches start from a granted prize; OnCancelPressed takes it back when no email is
		// given.
		AchievementsManager.AchievementPrize achievementPrize = DataManager.Instance.Achievements.GetAchievementPrize(_currentAchievement);

		// add prize to gained items
		DataManager.Instance.Inventory.SetItemGained(achievementPrize.Item, achievementPrize.PrizeCount);

		// set achievement item to claimed
		DataManager.Instance.PlayerData.SetAchievementClaimed(_currentAchievement);


		// The listed print items go to the reward request; any other item is handled as an in-game
		// prize.
		switch(achievementPrize.Item)
		{
			// request 3D printing
		case InventoryDataManager.Items.SnakeSTL:
		case InventoryDataManager.Items.CobraBossSTL:
		case InventoryDataManager.Items.BungeeMummySTL:
		case InventoryDataManager.Items.ChameleonBossSTL:
		case InventoryDataManager.Items.PyramidSTL:
		case InventoryDataManager.Items.PheroCoinSTL:
		case InventoryDataManager.Items.MaduCoinSTL:
		{
			// Without a stored email, the claim pauses at the email input while _isClaiming stays
			// set. The input is found with FindObjectOfType right after ShowEmailInput, which must
			// have created it by then, and its submit and cancel callbacks are wired to this item.
			if(string.IsNullOrEmpty(DataManager.Instance.GameSettings.Get<string>("PlayerEmailAddress", string.Empty)))
			{
				// quick adjustment to remove dialong while activity indicator active
				GameManager.Instance.UIContoller.HideActivityIndicator();

				// bring out email box
				GameManager.Instance.UIContoller.ShowEmailInput();

				UIEmailSubmit emailSubmit = FindObjectOfType<UIEmailSubmit>();
				emailSubmit._onEmailObtained = OnEmailObtained;
				emailSubmit._onCancelPressed = OnCancelPressed;
				return;
			}

			// call send stl method
			ThreeDPrintingHandler.Instance.ClaimReward(DataManager.Instance.GameSettings.Get<string>("PlayerEmailAddress", string.Empty),
			                                           GetSTLProductCode(achievementPrize.Item), OnClaimRewardDone);

			break;
		}
		default:
			// Every TotalScarabsUI in the scene refreshes its count, the grid is rebuilt through
			// the parent handler and all data is saved before the dialog. The usage event carries
			// the achievement's enum name.
			foreach(TotalScarabsUI totalScarabs in FindObjectsOfType<TotalScarabsUI>())
			{
				totalScarabs.UpdateScarabsCount();
			}

			GameManager.Instance.UIContoller.HideActivityIndicator();
			_isClaiming = false;

			// refresh grid
			GetComponentInParent<UIAchievementsHandler>().UpdateAchievements();

			// save data
			DataManager.Instance.SaveAll();

			// post honeytracks
			HoneyTracksManagerBase.Space("Android").TrackFeatureUsage(
				"ClaimedAchievements", 
				_currentAchievement.ToString());

			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy",
			                                            string.Format("Congratulations! You have been awarded with {0} scarabs.", achievementPrize.PrizeCount),
			                                            "Ok", string.Empty, false,
			                                            null, null);

			// A MainMenuUI must exist in the scene here; its achievements button is refreshed
			// after the claim.
			FindObjectOfType<MainMenuUI>().RefreshAchievementsButton();
			break;
		}
	}

	/// <summary>
	/// Takes no address and reads the stored setting instead, so the email input must have saved it
	/// before calling this. It then sends the same reward request as the direct path.
	/// </summary>
	private void OnEmailObtained()
	{
		GameManager.Instance.UIContoller.ShowActivityIndicator();


		AchievementsManager.AchievementPrize achievementPrize = DataManager.Instance.Achievements.GetAchievementPrize(_currentAchievement);
		
		// call send stl method
		ThreeDPrintingHandler.Instance.ClaimReward(DataManager.Instance.GameSettings.Get<string>("PlayerEmailAddress", string.Empty),
		                                           GetSTLProductCode(achievementPrize.Item), OnClaimRewardDone);
	}

	/// <summary>
	/// The activity indicator is not touched here because it was hidden before the email input
	/// opened.
	/// </summary>
	private void OnCancelPressed()
	{
		_isClaiming = false;

		// no email, no print: take back the prize, and the claim by rereading the player data that the cloud load saved before it
		AchievementsManager.AchievementPrize achievementPrize = DataManager.Instance.Achievements.GetAchievementPrize(_currentAchievement);
		DataManager.Instance.Inventory.SetItemUsed(achievementPrize.Item, achievementPrize.PrizeCount);
		DataManager.Instance.PlayerData.Load(DataProcessType.LocalOnly, null, null);
	}

	/// <summary>
	/// Maps each printable item to the product code sent with the reward request; an item not
	/// listed logs an error and gets an empty code.
	/// </summary>
	private string GetSTLProductCode(InventoryDataManager.Items items)
	{
		switch(items)
		{
		case InventoryDataManager.Items.SnakeSTL:
			return "549209b541d176f440a0ee76";
			
		case InventoryDataManager.Items.CobraBossSTL:
			return "5492092e41d176f440a0ee73";
			
		case InventoryDataManager.Items.BungeeMummySTL:
			return "5492fe0462e9491aafa22a79";
			
		case InventoryDataManager.Items.ChameleonBossSTL:
			return "5492091841d176f440a0ee72";
			
		case InventoryDataManager.Items.PheroCoinSTL:
			return "5492096e41d176f440a0ee75";
			
		case InventoryDataManager.Items.MaduCoinSTL:
			return "5492095541d176f440a0ee74";

		default:
			Debug.LogError("Invalid Item specified as STL");
			return string.Empty;
		}
	}

	/// <summary>
	/// A failed load only ends the claim, with no message; nothing has been granted at this point.
	/// </summary>
	private void OnLoadFailed()
	{
		GameManager.Instance.UIContoller.HideActivityIndicator();
		_isClaiming = false;
	}

	/// <summary>
	/// Shared end of both reward request paths. It rebuilds the grid, saves, announces the claim
	/// and refreshes the main menu's button, like the in-game branch but without the scarab count
	/// update or the usage event.
	/// </summary>
	private void OnClaimRewardDone()
	{
		GameManager.Instance.UIContoller.HideActivityIndicator();
		_isClaiming = false;

		// refresh grid
		GetComponentInParent<UIAchievementsHandler>().UpdateAchievements();
		
		// save data
		DataManager.Instance.SaveAll();
		GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Congratulations! Your 3D printable reward has been claimed! You will receive an email shortly.",
		                                            "OK", string.Empty, false, null, null);

		FindObjectOfType<MainMenuUI>().RefreshAchievementsButton();
	}
}
