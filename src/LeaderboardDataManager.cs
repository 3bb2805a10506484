/*
 * The leaderboard on Parse. Every player has one Leaderboard row (user name and score), linked from
 * the user's "Leaderboard" relation. Scores fall into divisions; the screen asks for the rows of
 * the player's division and for the top players, and the answers come back on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;
using UnityEngine;

public class LeaderboardDataManager
{
	private const int TOP_PLAYERS_COUNT = 50;

	/// <summary>
	/// Division1 is the top. The names are sprite suffixes ("LeaderboardDivision" + name).
	/// </summary>
	public enum LeaderboardDivisions
	{
		Division1,
		Division2,
		Division3,
		Division4,
		Division5
	}

	/// <summary>
	/// Scores from LowerLimit up to, not including, UpperLimit; -1 when a side is open.
	/// </summary>
	public struct DivisionLimits
	{
		public int LowerLimit;
		public int UpperLimit;

		public DivisionLimits(int lowerLimit, int upperLimit)
		{
			LowerLimit = lowerLimit;
			UpperLimit = upperLimit;
		}
	}

	/// <summary>
	/// A player's row.
	/// </summary>
	[ParseClassName("Leaderboard")]
	public class Leaderboard : ParseObject
	{
		[ParseFieldName("Username")]
		public string Username
		{
			get { return GetProperty<string>("Username"); }
			set { SetProperty<string>(value, "Username"); }
		}

		/// <summary>
		/// -1 when the player has no score.
		/// </summary>
		[ParseFieldName("Score")]
		public int Score
		{
			get { return GetProperty<int>("Score"); }
			set { SetProperty<int>(value, "Score"); }
		}
	}

	private static readonly Dictionary<LeaderboardDivisions, DivisionLimits> _divisionLimits = new Dictionary<LeaderboardDivisions, DivisionLimits>
	{
		{ LeaderboardDivisions.Division1, new DivisionLimits(20000, -1) },
		{ LeaderboardDivisions.Division2, new DivisionLimits(10000, 20000) },
		{ LeaderboardDivisions.Division3, new DivisionLimits(5000, 10000) },
		{ LeaderboardDivisions.Division4, new DivisionLimits(2000, 5000) },
		{ LeaderboardDivisions.Division5, new DivisionLimits(-1, 2000) }
	};

	private int? _pendingScore;
	private string _pendingUsername;

	public LeaderboardDataManager()
	{
		ParseObject.RegisterSubclass<Leaderboard>();
		LeaderboardPlayerList = new List<Leaderboard>();
		LeaderboardTopPlayersList = new List<Leaderboard>();
	}

	#region Properties
	/// <summary>
	/// The player's place in LeaderboardPlayerList, from 1; 0 when the player is not in it.
	/// </summary>
	public int PlayerRank { get; private set; }
	public int CurrentPlayerHighscore { get; private set; }
	public List<Leaderboard> LeaderboardPlayerList { get; private set; }
	public List<Leaderboard> LeaderboardTopPlayersList { get; private set; }
	#endregion

	#region Public Methods
	public LeaderboardDivisions GetDivision(int score)
	{
		foreach (KeyValuePair<LeaderboardDivisions, DivisionLimits> division in _divisionLimits)
		{
			if (division.Value.LowerLimit <= score && (division.Value.UpperLimit == -1 || score < division.Value.UpperLimit))
				return division.Key;
		}

		return LeaderboardDivisions.Division5;
	}

	public string ConvertDivisionToString(LeaderboardDivisions division)
	{
		return string.Format("Division {0}", (int)division + 1);
	}

	public DivisionLimits GetDivisionLimits(LeaderboardDivisions division)
	{
		return _divisionLimits[division];
	}

	/// <summary>
	/// Keeps the score and saves it to the player's row.
	/// </summary>
	public void SetHighscore(int highscore)
	{
		CurrentPlayerHighscore = highscore;
		_pendingScore = highscore;
		SavePlayerRow();
	}

	public void SetUsername(string username)
	{
		_pendingUsername = username;
		SavePlayerRow();
	}

	/// <summary>
	/// Loads the rows of the division of highscore, best first, and finds the player's rank in it.
	/// </summary>
	public void GetCurrentPlayerDivisionList(int highscore, Action onSuccess, Action onFailed)
	{
		CurrentPlayerHighscore = highscore;
		DivisionLimits limits = GetDivisionLimits(GetDivision(highscore));

		ParseQuery<Leaderboard> query = new ParseQuery<Leaderboard>().OrderByDescending("Score");
		if (limits.LowerLimit != -1)
			query = query.WhereGreaterThanOrEqualTo("Score", limits.LowerLimit);
		if (limits.UpperLimit != -1)
			query = query.WhereLessThan("Score", limits.UpperLimit);

		Task<IEnumerable<Leaderboard>> rows = query.FindAsync();
		Task<Leaderboard> playerRow = FindPlayerRow();
		Task both = Task.WhenAll(rows, playerRow);

		ParseDataHandler.OnMainThread(both, () =>
		{
			if (both.IsFaulted || both.IsCanceled)
			{
				Debug.LogError("Loading the division leaderboard failed!");
				if (onFailed != null) onFailed();
				return;
			}

			LeaderboardPlayerList = rows.Result.ToList();
			PlayerRank = playerRow.Result == null ? 0 : LeaderboardPlayerList.FindIndex(row => row.ObjectId == playerRow.Result.ObjectId) + 1;
			if (onSuccess != null) onSuccess();
		});
	}

	public void GetTopPlayersList(Action onSuccess, Action onFailed)
	{
		Task<IEnumerable<Leaderboard>> rows = new ParseQuery<Leaderboard>().OrderByDescending("Score").Limit(TOP_PLAYERS_COUNT).FindAsync();

		ParseDataHandler.OnMainThread(rows, () =>
		{
			if (rows.IsFaulted || rows.IsCanceled)
			{
				Debug.LogError("Loading the top players failed!");
				if (onFailed != null) onFailed();
				return;
			}

			LeaderboardTopPlayersList = rows.Result.ToList();
			if (onSuccess != null) onSuccess();
		});
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// The signed-in user's row, or null.
	/// </summary>
	private Task<Leaderboard> FindPlayerRow()
	{
		if (ParseUser.CurrentUser == null)
			return Task.FromResult<Leaderboard>(null);

		return ParseUser.CurrentUser.GetRelation<Leaderboard>("Leaderboard").Query.FirstOrDefaultAsync();
	}

	/// <summary>
	/// Writes the values set since the last save into the player's row; they wait while no row is found.
	/// </summary>
	private void SavePlayerRow()
	{
		Task<Leaderboard> find = FindPlayerRow();

		ParseDataHandler.OnMainThread(find, () =>
		{
			if (_pendingScore == null && _pendingUsername == null)
				return;

			if (find.IsFaulted || find.IsCanceled || find.Result == null)
			{
				Debug.LogWarning("No leaderboard row to save to yet.");
				return;
			}

			if (_pendingScore != null)
				find.Result.Score = _pendingScore.Value;
			if (_pendingUsername != null)
				find.Result.Username = _pendingUsername;

			_pendingScore = null;
			_pendingUsername = null;
			find.Result.SaveAsync();
		});
	}
	#endregion
}
