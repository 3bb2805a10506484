/*
 * Keeps a local list of achievement records built from the Google Play Games achievement metadata,
 * pairing each service ID with an enum value and a fixed prize. Loading pulls all metadata from
 * the handler, drops IDs with no enum value or prize, and marks each record Locked, Unclaimed or
 * Unlocked using the player's claimed flags. IncrementAchievement finds the record, stores the
 * caller's callback and step count in fields, and asks the handler to unlock or increment. The
 * handler's completion callback then updates that same record, reports the new state and asks the
 * handler to reload. Because those fields are shared, each completion uses whatever the most
 * recent request stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The constructor creates its own handler and an empty list, so lookups find nothing until Init,
/// Load or ConvertToAchievementData has run.
/// </summary>
public class AchievementsManager
{
	public const string ACHIEVEMENT_FAMILIAR_FACE_DATE  = "AchievementFamiliarFaceDate";
	public const string ACHIEVEMENT_FAMILIAR_FACE_COUNT = "AchievementFamiliarFaceCount";
	#region private static constants

	// This is the constant ID of the achievement in GPGS. If you change this, nothing will work
	private const string GOLDRUSH_1_ID 					= "CgkIrZng8aUNEAIQAg";
	private const string GOLDRUSH_2_ID 					= "CgkIrZng8aUNEAIQAw";
	private const string GOLDRUSH_3_ID 					= "CgkIrZng8aUNEAIQBA";
	private const string SPIKED_ID 						= "CgkIrZng8aUNEAIQBQ";
	private const string THE_PERFECT_PYRAMID_1_ID 		= "CgkIrZng8aUNEAIQBw";
	private const string THE_PERFECT_PYRAMID_2_ID 		= "CgkIrZng8aUNEAIQCA";
	private const string THE_PERFECT_PYRAMID_3_ID 		= "CgkIrZng8aUNEAIQCQ";
	private const string PUNISHER_1_ID 					= "CgkIrZng8aUNEAIQCg";
	private const string PUNISHER_2_ID 					= "CgkIrZng8aUNEAIQCw";
	private const string PUNISHER_3_ID 					= "CgkIrZng8aUNEAIQDA";
	private const string FLAMING_PHERO_ID 				= "CgkIrZng8aUNEAIQDQ";
	private const string CRUSHING_BLOW 					= "CgkIrZng8aUNEAIQDg";
	private const string SNAKE_SMASH_1_ID 				= "CgkIrZng8aUNEAIQEg";
	private const string SNAKE_SMASH_2_ID 				= "CgkIrZng8aUNEAIQEw";
	private const string SNAKE_SMASH_3_ID 				= "CgkIrZng8aUNEAIQFA";
	private const string SPEEDY_ID 						= "CgkIrZng8aUNEAIQFQ";
	private const string WHOOPSY_ID 					= "CgkIrZng8aUNEAIQFg";
	private const string I_GOT_THE_POWER_ID 			= "CgkIrZng8aUNEAIQFw";
	private const string PHOTO_FINISH_ID 				= "CgkIrZng8aUNEAIQGA";
	private const string POWER_PUNCH_1_ID 				= "CgkIrZng8aUNEAIQGQ";
	private const string POWER_PUNCH_2_ID				= "CgkIrZng8aUNEAIQGg";
	private const string POWER_PUNCH_3_ID 				= "CgkIrZng8aUNEAIQGw";
	private const string A_FAMILIAR_FACE_1_ID 			= "CgkIrZng8aUNEAIQHA";
	private const string A_FAMILIAR_FACE_2_ID 			= "CgkIrZng8aUNEAIQHQ";
	private const string A_FAMILIAR_FACE_3_ID 			= "CgkIrZng8aUNEAIQHg";
	private const string EL_DOUBLE_ID 					= "CgkIrZng8aUNEAIQHw";
	private const string SNEAKY_SNAPPER_ID 				= "CgkIrZng8aUNEAIQIQ";
	private const string SUIT_UP_1_ID 					= "CgkIrZng8aUNEAIQIg";
	private const string SUIT_UP_2_ID 					= "CgkIrZng8aUNEAIQIw";
	private const string SUIT_UP_3_ID 					= "CgkIrZng8aUNEAIQJA";
	private const string SHOW_STOPPER_1_ID 				= "CgkIrZng8aUNEAIQJQ";
	private const string SHOW_STOPPER_2_ID 				= "CgkIrZng8aUNEAIQJg";
	private const string SHOW_STOPPER_3_ID 				= "CgkIrZng8aUNEAIQJw";
	private const string THE_GREAT_TEMPLE_ESCAPE_ID		= "CgkIrZng8aUNEAIQKA";
	private const string RESURRECT_ID 					= "CgkIrZng8aUNEAIQKQ";
	private const string HOLY_SMOKES_ID 				= "CgkIrZng8aUNEAIQKw";
	private const string BUNGEE_MUMMY_ID 				= "CgkIrZng8aUNEAIQMA";
	private const string THE_PERFECT_MINE_1_ID 			= "CgkIrZng8aUNEAIQMQ";
	private const string THE_PERFECT_MINE_2_ID 			= "CgkIrZng8aUNEAIQMg";
	private const string THE_PERFECT_MINE_3_ID 			= "CgkIrZng8aUNEAIQMw";
	private const string BANDIT_BASH_ID 				= "CgkIrZng8aUNEAIQNA";
    private const string PRINT_IT_PHERO_ID = "CgkIrZng8aUNEAIQNg";
    private const string PRINT_IT_MADU_ID = "CgkIrZng8aUNEAIQNQ";

    #endregion

    #region public enums

    /// <summary>
    /// Game-side achievement keys. ConvertToAchievement maps each service ID constant above to one
    /// of these, and any ID not in that switch yields None. A new achievement needs both an ID case
    /// there and a prize case in GetAchievementPrize, or the loader drops it.
    /// </summary>
    public enum Achievement
	{
		None,
		GoldRush1,
		GoldRush2,
		GoldRush3,
		Spiked,
		ThePerfectPyramid1,
		ThePerfectPyramid2,
		ThePerfectPyramid3,
		Punisher1,
		Punisher2,
		Punisher3,
		FlamingPhero,
		CrushingBlow,
		SnakeSmash1,
		SnakeSmash2,
		SnakeSmash3,
		Speedy,
		Whoopsy,
		IGotThePower,
		PhotoFinish,
		PowerPunch1,
		PowerPunch2,
		PowerPunch3,
		AFamiliarFace1,
		AFamiliarFace2,
		AFamiliarFace3,
		ElDouble,
		SneakySnapper,
		SuitUp1,
		SuitUp2,
		SuitUp3,
		ShowStopper1,
		ShowStopper2,
		ShowStopper3,
		TheGreatTempleEscape,
		Resurrect,
		HolySmokes,
		BungeeMummy,
		ThePerfectMine1,
		ThePerfectMine2,
		ThePerfectMine3,
		BanditBash,
        Phero3DPrintCoin,
        Madu3DPrintCoin
    };

	/// <summary>
	/// The numeric order matters here: the loader casts the metadata's integer type straight to
	/// this enum, so 0 means Unlock and 1 means Incremental.
	/// </summary>
	public enum AchievementType
	{
		Unlock,
		Incremental
	}

	/// <summary>
	/// Locked means not yet earned, Unclaimed means earned on the service but not marked claimed in
	/// player data, and Unlocked means claimed. Only Unclaimed entries count toward
	/// UnclaimedAchievementsCount.
	/// </summary>
	public enum AchievementState
	{
		Locked,
		Unclaimed,
		Unlocked
	}
	#endregion

	#region public info class

	/// <summary>
	/// Reward for one achievement, made of a quantity, an icon name and an inventory item.
	/// GetAchievementPrize builds a new instance on every call.
	/// </summary>
	public class AchievementPrize
	{
		public int PrizeCount;
		public string PrizeIconName;
		public InventoryDataManager.Items Item;

		public AchievementPrize(int prizeCount, string prizeIconName, InventoryDataManager.Items item)
		{
			PrizeCount = prizeCount;
			PrizeIconName = prizeIconName;
			Item = item;
		}
	}

	/// <summary>
	/// One merged record per achievement. Identity and text come from the service metadata, Prize
	/// comes from GetAchievementPrize, and State comes from both the metadata and the player's
	/// claimed flags.
	/// </summary>
	public class AchievementData
	{
		public Achievement Achievement;
		public string AchievementID;
		public string Name;
		public string Description;
		public AchievementType Type;
		/// <summary>
		/// OnAchievementIncrementDone clamps CompletedSteps so it never goes above NumberOfSteps.
		/// </summary>
		public int CompletedSteps;
		public int NumberOfSteps;
		public AchievementState State;
		public AchievementPrize Prize;

		/// <summary>
		/// The loader uses this constructor and then fills the fields one by one.
		/// </summary>
		public AchievementData()
		{
		}

		public AchievementData(Achievement achievement, string achievementID, string name, string description, AchievementType type, int completedSteps, int numberOfSteps, AchievementState state, AchievementPrize prize)
		{
			Achievement = achievement;
			AchievementID = achievementID;
			Name = name;
			Description = description;
			Type = type;
			CompletedSteps = completedSteps;
			NumberOfSteps = numberOfSteps;
			State = state;
			Prize = prize;
		}
	}
	#endregion

	// ------------------------------------------------------------------

	// private variables
	System.Action<Achievement, AchievementState> _onAchievementDone;
	/// <summary>
	/// Step count of the latest IncrementAchievement request, read back by
	/// OnAchievementIncrementDone to advance the local record. If a newer request starts before an
	/// earlier completion arrives, that completion adds the newer count.
	/// </summary>
	int _numSteps;
	/// <summary>
	/// Callback passed to Init, invoked right after the synchronous load.
	/// </summary>
	System.Action _onDone;

	// google play achievements handler
	GoogleGameServicesAchievementsHandler _googleHandler;

	// unified achievement data provided by google play achievements handler
	List<AchievementData> _cloudData;

	public AchievementsManager()
	{
		_googleHandler = new GoogleGameServicesAchievementsHandler();
		_cloudData = new List<AchievementData>();
	}

	// properties ------------------------------------------------------------------

	public bool IsProcessing
	{
		get; private set;
	}

	/// <summary>
	/// Returns the live list. Every conversion assigns a new list, so a reference taken earlier
	/// keeps the old records and does not see later reloads.
	/// </summary>
	public List<AchievementData> AchievementsDataList
	{
		get { return _cloudData; }
	}

	/// <summary>
	/// Recounted on every read by scanning the list, so three records in the Unclaimed state give
	/// 3.
	/// </summary>
	public int UnclaimedAchievementsCount
	{
		get { return TotalUnclaimedAchievements(); }
	}

	// methods ------------------------------------------------------------------

	public void Init(System.Action onDone)
	{
		_onDone = onDone;
		// LoadFromCloud runs synchronously, so onDone fires only after the list is rebuilt from
		// whatever metadata the handler holds at that moment. A null onDone is skipped.
		LoadFromCloud();
		if (_onDone != null)
		{
			_onDone();
		}
	}

	public void Load(DataProcessType loadType)
	{
		// Only LocalOnly is refused. Every other load type, CloudOnly included, rebuilds the list
		// from the handler.
		if (loadType != DataProcessType.CloudOnly && loadType == DataProcessType.LocalOnly)
		{
			Debug.LogError("Achievements can only be loaded from the cloud!");
			return;
		}

		LoadFromCloud();
	}

	private void LoadFromCloud()
	{
		// Passes no callback, so this rebuild notifies no one.
		ConvertToAchievementData (_googleHandler.GetAllAchievementMetadata (), null);
	}

	/// <summary>
	/// Public variant for callers that need to know when the list has been rebuilt. onDone runs
	/// after the new list is assigned.
	/// </summary>
	public void ConvertToAchievementData(System.Action onDone)
	{
		ConvertToAchievementData (_googleHandler.GetAllAchievementMetadata (), onDone);
	}

	private void ConvertToAchievementData(List<GPGAchievementMetadata> googleData, System.Action onDone)
	{
		// Records go into a fresh list that replaces the old one only at the end, so the previous
		// list stays in place until the new one is complete.
		List<AchievementData> progressData = new List<AchievementData> ();
		foreach (var target in googleData)
		{
			Achievement localAchievement = ConvertToAchievement(target.achievementId);
			AchievementPrize localPrize = GetAchievementPrize(localAchievement);
			// An entry is kept only when ConvertToAchievement knows its ID and GetAchievementPrize
			// returns a prize. Every enum value except None has a prize, so in practice the ID
			// check decides.
			if (localAchievement == Achievement.None || localPrize == null)
				continue;

			AchievementData data = new AchievementData();

			data.Achievement = localAchievement;
			data.AchievementID = target.achievementId;
			data.Name = target.name;
			data.Description = target.achievementDescription;
			// Relies on the metadata's integer type matching this enum's order.
			data.Type = (AchievementType) target.type;
			data.CompletedSteps = target.completedSteps;
			data.NumberOfSteps = target.numberOfSteps;
			data.Prize = GetAchievementPrize(localAchievement);

			// The player's claimed flag overrides the service state, so a claimed achievement is
			// Unlocked whatever the metadata says. Otherwise a metadata state of 1 gives Locked,
			// and any other value gives Unclaimed.
			if (DataManager.Instance.PlayerData.IsAchievementClaimed(localAchievement))
			{
				data.State = AchievementState.Unlocked;
			}
			else if (target.state == 1)
			{
				data.State = AchievementState.Locked;
			}
			else
			{
				data.State = AchievementState.Unclaimed;
			}

			progressData.Add(data);
		}

		// Replacing the field discards every local change the completion callbacks made since the
		// last load.
		_cloudData = progressData;

		if (onDone != null)
		{
			onDone();
		}
	}

	private AchievementData SearchAchievement(Achievement achievement)
	{
		// Linear search returning the first match, or null before any load or when the loader
		// skipped that achievement.
		return _cloudData.Find(cloudAchievementData => cloudAchievementData.Achievement == achievement);
	}

	/// <summary>
	/// Exact, case-sensitive match against the ID constants. Unknown or null IDs fall through to
	/// None.
	/// </summary>
	private Achievement ConvertToAchievement(string achievementID)
	{
		switch (achievementID)
		{
			case GOLDRUSH_1_ID:					return Achievement.GoldRush1;
			case GOLDRUSH_2_ID:					return Achievement.GoldRush2;
			case GOLDRUSH_3_ID:					return Achievement.GoldRush3;
			case SPIKED_ID:						return Achievement.Spiked;
			case THE_PERFECT_PYRAMID_1_ID:		return Achievement.ThePerfectPyramid1;
			case THE_PERFECT_PYRAMID_2_ID:		return Achievement.ThePerfectPyramid2;
			case THE_PERFECT_PYRAMID_3_ID:		return Achievement.ThePerfectPyramid3;
			case PUNISHER_1_ID:					return Achievement.Punisher1;
			case PUNISHER_2_ID:					return Achievement.Punisher2;
			case PUNISHER_3_ID:					return Achievement.Punisher3;
			case FLAMING_PHERO_ID:				return Achievement.FlamingPhero;
			case CRUSHING_BLOW:					return Achievement.CrushingBlow;
			case SNAKE_SMASH_1_ID:				return Achievement.SnakeSmash1;
			case SNAKE_SMASH_2_ID:				return Achievement.SnakeSmash2;
			case SNAKE_SMASH_3_ID:				return Achievement.SnakeSmash3;
			case SPEEDY_ID:						return Achievement.Speedy;
			case WHOOPSY_ID:					return Achievement.Whoopsy;
			case I_GOT_THE_POWER_ID:			return Achievement.IGotThePower;
			case PHOTO_FINISH_ID:				return Achievement.PhotoFinish;
			case POWER_PUNCH_1_ID:				return Achievement.PowerPunch1;
			case POWER_PUNCH_2_ID:				return Achievement.PowerPunch2;
			case POWER_PUNCH_3_ID:				return Achievement.PowerPunch3;
			case A_FAMILIAR_FACE_1_ID:			return Achievement.AFamiliarFace1;
			case A_FAMILIAR_FACE_2_ID:			return Achievement.AFamiliarFace2;
			case A_FAMILIAR_FACE_3_ID:			return Achievement.AFamiliarFace3;
			case EL_DOUBLE_ID:					return Achievement.ElDouble;
			case SNEAKY_SNAPPER_ID:				return Achievement.SneakySnapper;
			case SUIT_UP_1_ID:					return Achievement.SuitUp1;
			case SUIT_UP_2_ID:					return Achievement.SuitUp2;
			case SUIT_UP_3_ID:					return Achievement.SuitUp3;
			case SHOW_STOPPER_1_ID:				return Achievement.ShowStopper1;
			case SHOW_STOPPER_2_ID:				return Achievement.ShowStopper2;
			case SHOW_STOPPER_3_ID:				return Achievement.ShowStopper3;
			case THE_GREAT_TEMPLE_ESCAPE_ID:	return Achievement.TheGreatTempleEscape;
			case RESURRECT_ID:					return Achievement.Resurrect;
			case HOLY_SMOKES_ID:				return Achievement.HolySmokes;
			case BUNGEE_MUMMY_ID:				return Achievement.BungeeMummy;
			case THE_PERFECT_MINE_1_ID:			return Achievement.ThePerfectMine1;
			case THE_PERFECT_MINE_2_ID:			return Achievement.ThePerfectMine2;
			case THE_PERFECT_MINE_3_ID:			return Achievement.ThePerfectMine3;
			case BANDIT_BASH_ID:				return Achievement.BanditBash;
			case PRINT_IT_PHERO_ID:				return Achievement.Phero3DPrintCoin;
			case PRINT_IT_MADU_ID:				return Achievement.Madu3DPrintCoin;
		}

		return Achievement.None;
	}

	public void IncrementAchievement(Achievement achievement)
	{
		// Defaults to a single step with no callback.
		IncrementAchievement (achievement, 1, null);
	}

	public void IncrementAchievement(Achievement achievement, Action<Achievement, AchievementState> onDone)
	{
		IncrementAchievement (achievement, 1, onDone);
	}

	public void IncrementAchievement(Achievement achievement, int numSteps, Action<Achievement, AchievementState> onDone)
	{
		// When the player is not signed in, the method returns without a service call, and no
		// callback ever fires.
		if (!SignInManager.Instance.GoogleGameService.IsSignedIn)
			return;

		if (IsProcessing)
		{
			Debug.LogWarning("Achievements Manager is currently processing");
			return;
		}

		// A null result means the list is not loaded yet or this achievement was filtered out
		// during conversion.
		AchievementData data = SearchAchievement (achievement);
		if (data == null)
		{
			Debug.LogError(string.Format("Achievement {0} was not found!", achievement));
			return;
		}

		// Claimed achievements are not sent again. Locked and Unclaimed ones are, so an earned but
		// unclaimed achievement still triggers a service call and the callback.
		if (data.State == AchievementState.Unlocked)
		{
			return;
		}

		// These go into fields rather than through the handler because the completion methods
		// receive only the achievement ID.
		_onAchievementDone = onDone;
		_numSteps = numSteps;

		// For Unlock achievements numSteps is still stored, but OnAchievementUnlockDone does not
		// read it.
		if (data.Type == AchievementType.Unlock)
		{
			_googleHandler.UnlockAchievement(data.AchievementID, OnAchievementUnlockDone, null);
		}
		else
		{
			_googleHandler.IncrementAchievement(data.AchievementID, numSteps, OnAchievementIncrementDone, null);
		}
	}

	/// <summary>
	/// Fixed prize table. None and any unlisted value return null, which makes the loader skip the
	/// entry. Most entries give Scarab counts, while some give one item with its own icon, such as
	/// ThePerfectPyramid3 giving 1 PyramidSTL.
	/// </summary>
	public AchievementPrize GetAchievementPrize(Achievement achievement)
	{
		switch (achievement)
		{
			case Achievement.None:
				break;
			case Achievement.GoldRush1:
			{
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.GoldRush2:
			{
				return new AchievementPrize(25, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.GoldRush3:
			{
				return new AchievementPrize(1000, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.Spiked:
			{
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.ThePerfectPyramid1:
			{
				return new AchievementPrize(10, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.ThePerfectPyramid2:
			{
				return new AchievementPrize(25, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.ThePerfectPyramid3:
			{
				return new AchievementPrize(1, "pyramidSTL", InventoryDataManager.Items.PyramidSTL);
			}
			case Achievement.Punisher1:
			{
				return new AchievementPrize(10, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.Punisher2:
			{
				return new AchievementPrize(20, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.Punisher3:
			{
				return new AchievementPrize(50, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.FlamingPhero:
			{
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.CrushingBlow:
			{
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.SnakeSmash1:
			{
				return new AchievementPrize(15, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.SnakeSmash2:
			{
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.SnakeSmash3:
			{
				return new AchievementPrize(1, "snakeEnemy", InventoryDataManager.Items.SnakeSTL);
			}
			case Achievement.Speedy:
			{
				return new AchievementPrize(15, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.Whoopsy:
			{
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.IGotThePower:
			{
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.PhotoFinish:
			{
				return new AchievementPrize(20, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.PowerPunch1:
			{
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.PowerPunch2:
			{
				return new AchievementPrize(50, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.PowerPunch3:
			{
				return new AchievementPrize(150, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.AFamiliarFace1:
			{
				return new AchievementPrize(20, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.AFamiliarFace2:
			{
				return new AchievementPrize(50, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.AFamiliarFace3:
			{
				return new AchievementPrize(100, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.ElDouble:
			{
				return new AchievementPrize(20, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.SneakySnapper:
			{
				return new AchievementPrize(20, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.SuitUp1:
			{
				return new AchievementPrize(50, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.SuitUp2:
			{
				return new AchievementPrize(100, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.SuitUp3:
			{
				return new AchievementPrize(500, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.ShowStopper1:
			{
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.ShowStopper2:
			{
				return new AchievementPrize(50, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.ShowStopper3:
			{
				return new AchievementPrize(150, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.TheGreatTempleEscape:
			{
				return new AchievementPrize(1, "cobraBoss", InventoryDataManager.Items.CobraBossSTL);
			}
			case Achievement.Resurrect:
			{
				return new AchievementPrize(10, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.HolySmokes:
			{
				return new AchievementPrize(5, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.BungeeMummy:
			{
				return new AchievementPrize(1, "bmLogo", InventoryDataManager.Items.BungeeMummySTL);
			}
			case Achievement.ThePerfectMine1:
			{
				return new AchievementPrize(10, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.ThePerfectMine2:
			{
				return new AchievementPrize(25, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.ThePerfectMine3:
			{
				return new AchievementPrize(150, "Scarab_09", InventoryDataManager.Items.Scarab);
			}
			case Achievement.BanditBash:
			{
				return new AchievementPrize(1, "chameleonBoss", InventoryDataManager.Items.ChameleonBossSTL);
			}
			case Achievement.Phero3DPrintCoin:
			{
				return new AchievementPrize(1, "pheroKeychain", InventoryDataManager.Items.PheroCoinSTL);
			}
			case Achievement.Madu3DPrintCoin:
			{
				return new AchievementPrize(1, "maduKeychain", InventoryDataManager.Items.MaduCoinSTL);
			}
            default:
                break;
        }

		return null;
	}

	private int TotalUnclaimedAchievements()
	{
		// Counts records whose state is Unclaimed, re-reading the current list on each call.
		int unclaimed = 0;

		foreach (AchievementData data in AchievementsDataList)
		{
			if (data.State == AchievementState.Unclaimed)
			{
				unclaimed++;
			}
		}

		return unclaimed;
	}

	private void OnAchievementUnlockDone(string achievementID)
	{
		// Maps the returned ID back to the enum value and finds the local record to update.
		Achievement achievement = ConvertToAchievement(achievementID);
		AchievementData data = SearchAchievement(achievement);

		// Set to Unclaimed rather than Unlocked because claiming is tracked separately in player
		// data. Only the loader turns a record Unlocked, after the claimed flag is set.
		data.State = AchievementState.Unclaimed;

		if (_onAchievementDone != null)
		{
			// Reports the record's own enum value and new state to the callback stored by the most
			// recent request.
			_onAchievementDone(data.Achievement, data.State);
		}

		// The reload is requested after the local record is updated and the callback has fired.
		// The local list is rebuilt only when a load or conversion runs again.
		_googleHandler.ReloadAchievements();
	}

	private void OnAchievementIncrementDone(string achievementID)
	{
		Achievement achievement = ConvertToAchievement(achievementID);
		AchievementData data = SearchAchievement(achievement);

		// With 8 of 10 steps done, 5 more steps give Math.Min(13, 10) = 10, which equals
		// NumberOfSteps and flips the state to Unclaimed. One step gives 9 and leaves the state as
		// it was.
		data.CompletedSteps = Math.Min(data.CompletedSteps + _numSteps, data.NumberOfSteps);
		if (data.CompletedSteps == data.NumberOfSteps)
		{
			data.State = AchievementState.Unclaimed;
		}

		if (_onAchievementDone != null)
		{
			// The callback fires on every increment, whether or not the state changed, so callers
			// receive Locked until the final step.
			_onAchievementDone(data.Achievement, data.State);
		}

		_googleHandler.ReloadAchievements();
	}
}
