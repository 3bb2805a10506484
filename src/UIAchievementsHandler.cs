/*
 * Builds the achievements list. Awake asks the data manager to convert achievements and passes
 * OnDone as the callback. UpdateAchievements then folds the raw entries into one row per
 * achievement, merging tiered entries whose names end in a digit, and instantiates an item per row
 * under a new grid in the scroll view. UIAchievementsItem calls UpdateAchievements again after a
 * claim, so the grid is rebuilt from scratch each time. Close plays the click sound, hides all
 * children and destroys the object once the sound has had time to finish.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using HoneyTracks;

public class UIAchievementsHandler : MonoBehaviour
{
	public GameObject _achievementsItemPrefab;
	public GameObject _achievementsGridPrefab;
	public GameObject _achievementsScrollView;

	/// <summary>
	/// Description that replaces the data text once a tiered row reaches tier 3, both when the row
	/// is created and when it is raised.
	/// </summary>
	private string ACHIEVEMENT_COMPLETE	= "Achievement Complete!";
	private SoundEffectManager _buttonClickSound;

	/// <summary>
	/// One display row. Pyramids is the number of tiers shown as earned, 0 to 3, and Achievement is
	/// the tier whose prize the row shows and claims. Both are overwritten as later tiers with the
	/// same name are merged in.
	/// </summary>
	public class UIAchievementData
	{
		public AchievementsManager.Achievement Achievement;
		public string Name = string.Empty;
		public string Description = string.Empty;
		public int CompletedSteps = 0;
		public int NumberOfSteps = 0;
		public AchievementsManager.AchievementState State;
		public int Pyramids = 0;

		public UIAchievementData(
			AchievementsManager.Achievement achievement, string name,
			string description, int completedSteps, int numberOfSteps,
			AchievementsManager.AchievementState state, int pyramid)
		{
			Achievement = achievement;
			Name = name;
			Description = description;
			CompletedSteps = completedSteps;
			NumberOfSteps = numberOfSteps;
			State = state;
			Pyramids = pyramid;
		}
	}

	public void Close()
	{
		StartCoroutine(DestroyAchievements());
	}

	/// <summary>
	/// Update all item in achievents list
	/// </summary>
	public void UpdateAchievements()
	{
		// Removes the scroll view's first child, which is where the previous call parented its
		// grid; Unity defers Destroy to the end of the frame.
		if (_achievementsScrollView.transform.childCount > 0)
			Destroy(_achievementsScrollView.transform.GetChild(0).gameObject);

		Transform gridTransform = ((GameObject)Instantiate(_achievementsGridPrefab)).transform;
		gridTransform.GetComponent<UIGrid>().Reposition();

		// take existing achievements
		List<UIAchievementData> achievementsData = new List<UIAchievementData>();

		// get all achievements data
		foreach (AchievementsManager.AchievementData achievementData in DataManager.Instance.Achievements.AchievementsDataList)
		{
			int pyramids;
			// The last character decides the kind of entry. A digit marks one tier of a tiered
			// achievement, and the row name is the name without that digit, so a name ending in 2
			// is tier 2 of that shorter name. A name ending in a non-digit is a single
			// achievement. This Substring call needs a non-empty name.
			string pyramidLastChar = achievementData.Name.Substring(achievementData.Name.Length - 1, 1);

			// for backward compatibility, for accounts with claimed items will not have its state saved
			if (DataManager.Instance.PlayerData.IsAchievementClaimed(achievementData.Achievement))
			{
				// A claimed achievement is shown as Unlocked whatever state was stored. The entry
				// object is changed in place, so the data list keeps this state.
				achievementData.State = AchievementsManager.AchievementState.Unlocked;
			}

			if (int.TryParse(pyramidLastChar, out pyramids))
			{
				// pyramid achievement
				string achievementName = achievementData.Name.Substring(0, achievementData.Name.Length - 1);
				// Rows are matched by the name without its digit, so every tier of one achievement
				// collapses into the first row created for it.
				UIAchievementData existingAchievementData = achievementsData.Find(
					                                           (existingData) => { return 
						existingData.Name == achievementName; });
				if (existingAchievementData != null)
				{
					// found same achievement! update achievement entry
					if (achievementData.State == AchievementsManager.AchievementState.Unclaimed)
					{
						// An unclaimed tier replaces the row only if the row already shows at
						// least that many tiers and is itself unclaimed; the row then takes that
						// tier's number, achievement and state. For example, an unclaimed row at 3
						// meeting unclaimed tier 1 drops to 1 and points at tier 1's achievement.
						switch (pyramids)
						{
						case 1:
							if (existingAchievementData.Pyramids >= 1 &&
							    existingAchievementData.State == AchievementsManager.AchievementState.Unclaimed)
							{
								existingAchievementData.Pyramids = 1;
								existingAchievementData.Achievement = achievementData.Achievement;
								existingAchievementData.State = achievementData.State;
							}
							break;
						case 2:
							if (existingAchievementData.Pyramids >= 2 &&
							    existingAchievementData.State == AchievementsManager.AchievementState.Unclaimed)
							{
								existingAchievementData.Pyramids = 2;
								existingAchievementData.Achievement = achievementData.Achievement;
								existingAchievementData.State = achievementData.State;
							}
							break;
						case 3:
							if (existingAchievementData.Pyramids >= 3 &&
							    existingAchievementData.State == AchievementsManager.AchievementState.Unclaimed)
							{
								existingAchievementData.Pyramids = 3;
								existingAchievementData.Achievement = achievementData.Achievement;
								existingAchievementData.State = achievementData.State;
							}
							break;
						// Here and in the two branches below, a digit outside 1 to 3, such as 0 or
						// 7, sets the row's count to 0 and leaves its other fields alone.
						default:
							// this shouldnt happen
							existingAchievementData.Pyramids = 0;
							break;
						}
					}
					else if (achievementData.State == AchievementsManager.AchievementState.Unlocked)
					{
						// An unlocked tier raises the row when the row shows fewer tiers, taking
						// that tier's count, achievement and state; tier 3 also swaps in
						// ACHIEVEMENT_COMPLETE. So an unlocked tier 2 lifts a row at 0 or 1 to 2
						// but leaves a row at 3 alone.
						switch (pyramids)
						{
						case 1:
							if (existingAchievementData.Pyramids < 1)
							{
								existingAchievementData.Pyramids = 1;
								existingAchievementData.Achievement = achievementData.Achievement;
								existingAchievementData.State = achievementData.State;
							}
							break;
						case 2:
							if (existingAchievementData.Pyramids < 2)
							{
								existingAchievementData.Pyramids = 2;
								existingAchievementData.Achievement = achievementData.Achievement;
								existingAchievementData.State = achievementData.State;
							}
							break;
						case 3:
							if (existingAchievementData.Pyramids < 3)
							{
								existingAchievementData.Pyramids = 3;
								existingAchievementData.Description = ACHIEVEMENT_COMPLETE;
								existingAchievementData.Achievement = achievementData.Achievement;
								existingAchievementData.State = achievementData.State;
							}
							break;
						default:
							// this shouldnt happen
							existingAchievementData.Pyramids = 0;
							break;
						}
					}
					else
					{
						// In any other state, a tier is merged only when its number is one above
						// the row's count, as tier 2 on a row at 1, and only if the row is not
						// unclaimed. It copies its description, progress and achievement, but not
						// the count. Tiers 1 and 3 also set the row to Locked; tier 2 keeps the
						// row's state.
						switch (pyramids)
						{
						case 1:
							if (existingAchievementData.Pyramids == 0)
							{
								if (existingAchievementData.State != AchievementsManager.AchievementState.Unclaimed)
								{
									existingAchievementData.Description = achievementData.Description;
									existingAchievementData.CompletedSteps = achievementData.CompletedSteps;
									existingAchievementData.NumberOfSteps = achievementData.NumberOfSteps;
									existingAchievementData.Achievement = achievementData.Achievement;
									existingAchievementData.State = AchievementsManager.AchievementState.Locked;
								}
							}
							break;
						case 2:
							if (existingAchievementData.Pyramids == 1)
							{
								if (existingAchievementData.State != AchievementsManager.AchievementState.Unclaimed)
								{
									existingAchievementData.Description = achievementData.Description;
									existingAchievementData.CompletedSteps = achievementData.CompletedSteps;
									existingAchievementData.NumberOfSteps = achievementData.NumberOfSteps;
									existingAchievementData.Achievement = achievementData.Achievement;
								}
							}
							break;
						case 3:
							if (existingAchievementData.Pyramids == 2)
							{
								if (existingAchievementData.State != AchievementsManager.AchievementState.Unclaimed)
								{
									existingAchievementData.Description = achievementData.Description;
									existingAchievementData.CompletedSteps = achievementData.CompletedSteps;
									existingAchievementData.NumberOfSteps = achievementData.NumberOfSteps;
									existingAchievementData.Achievement = achievementData.Achievement;
									existingAchievementData.State = AchievementsManager.AchievementState.Locked;
								}
							}
							break;
						default:
							existingAchievementData.Pyramids = 0;
							break;
						}
					}
				}
				else
				{
					// no achievement entry yet, create one
					UIAchievementData uiAchievementData;
					// A new row from an unlocked or unclaimed tier starts at that tier's number,
					// and from any other state it starts at 0. For tier 3 the entry's own
					// description is also replaced in the data list.
					if (achievementData.State == AchievementsManager.AchievementState.Unlocked || achievementData.State == AchievementsManager.AchievementState.Unclaimed)
					{
						if (pyramids == 3)
						{
							achievementData.Description = ACHIEVEMENT_COMPLETE;
						}

						uiAchievementData = new UIAchievementData(
							achievementData.Achievement, achievementName, achievementData.Description, 
							achievementData.CompletedSteps, achievementData.NumberOfSteps, achievementData.State, pyramids);
					}
					else
					{
						uiAchievementData = new UIAchievementData(
							achievementData.Achievement, achievementName, achievementData.Description,
							achievementData.CompletedSteps, achievementData.NumberOfSteps, achievementData.State, 0);
					}

					achievementsData.Add(uiAchievementData);
				}
			}
			else
			{
				// single achievement
				UIAchievementData uiAchievementData;
				// A single achievement shows all three pyramids once unlocked or unclaimed, and
				// none otherwise.
				if (achievementData.State == AchievementsManager.AchievementState.Unlocked || achievementData.State == AchievementsManager.AchievementState.Unclaimed)
				{
					uiAchievementData = new UIAchievementData(
						achievementData.Achievement, achievementData.Name, achievementData.Description,
						achievementData.CompletedSteps, achievementData.NumberOfSteps, achievementData.State, 3);
				}
				else
				{
					uiAchievementData = new UIAchievementData(
						achievementData.Achievement, achievementData.Name, achievementData.Description,
						achievementData.CompletedSteps, achievementData.NumberOfSteps, achievementData.State, 0);
				}

				achievementsData.Add(uiAchievementData);
			}
		}

		// instantiate and set achievement entries
		foreach (UIAchievementData uiAchievementData in achievementsData)
		{
			Transform achievementItemTransform = ((GameObject)Instantiate(_achievementsItemPrefab)).transform;
			// The prize comes from the row's merged Achievement, so a tiered row shows the prize
			// of the tier it last took.
			AchievementsManager.AchievementPrize prize = DataManager.Instance.Achievements.GetAchievementPrize(uiAchievementData.Achievement);

			UIAchievementsItem achievementItem = achievementItemTransform.GetComponent<UIAchievementsItem>();
			achievementItem.SetAchievementItem(uiAchievementData.Achievement ,
				uiAchievementData.Name, uiAchievementData.Description, uiAchievementData.CompletedSteps,
				uiAchievementData.NumberOfSteps, prize.PrizeIconName, prize.PrizeCount, uiAchievementData.Pyramids, uiAchievementData.State);

			// Assigning parent keeps the world transform, so the local scale is reset to 1 after
			// each item, and again after the grid, is reparented.
			achievementItemTransform.parent = gridTransform;
			achievementItemTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}

		gridTransform.transform.parent = _achievementsScrollView.transform;
		gridTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		gridTransform.localPosition = new Vector3(0, 75, 0);

		// This second Reposition lays out the items now that they are children of the grid.
		gridTransform.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Destroys all achievement items and this object
	/// </summary>
	private IEnumerator DestroyAchievements()
	{
		_buttonClickSound.Play();
		// Children are hidden at once so the screen vanishes while the click sound plays. The
		// object is destroyed only after the sound's duration plus 0.1 seconds, waited out through
		// the game manager's real-seconds coroutine.
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}

		yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(
			_buttonClickSound.SoundDuration + 0.1f));
		Destroy(gameObject);
	}

	/// <summary>
	/// Checks for errors before rendering achievement items
	/// </summary>
	private bool ErrorCheck()
	{
		// Returns true at the first missing prefab or scroll view reference after logging it.
		// OnEnable calls it only for the log.
		if (_achievementsItemPrefab == null)
		{
			Debug.LogError(string.Format(
				"Achievement Item in {0} cannot be null.", gameObject.name));
			return true;
		}
		if (_achievementsGridPrefab == null)
		{
			Debug.LogError(string.Format(
				"Achievement Grid in {0} cannot be null.", gameObject.name));
			return true;
		}
		if (_achievementsScrollView == null)
		{
			Debug.LogError(string.Format(
				"Achievement Scroll View in {0} cannot be null.", gameObject.name));
			return true;
		}

		return false;
	}

	#region Unity Methods

	protected void Awake()
	{
		// The list is built in OnDone, which is passed to the conversion as its completion
		// callback.
		DataManager.Instance.Achievements.ConvertToAchievementData(OnDone);
		_buttonClickSound = GetComponent<SoundEffectManager>();
	}

	protected void OnEnable()
	{
		if (ErrorCheck())
			return;
	}

	private void OnDone ()
	{
		UpdateAchievements();
	}

	#endregion
}
