/*
 * Fills a leaderboard division row when enabled. It shows the division's icon, name and score
 * range, taken from DataManager's leaderboard data for the division set in the inspector.
 */
using UnityEngine;

public class UILeaderboardDivisionItem : MonoBehaviour 
{
	public UISprite _divisionIcon;
	public UILabel _divisionName;
	public UILabel _divisionLimits;
	public UIGrid _divisionRewards;
	public LeaderboardDataManager.LeaderboardDivisions _division;

	public void OnEnable()
	{       
        // The sprite name is the prefix plus the enum name. For example, Division1 gives
        // "LeaderboardDivisionDivision1".
        _divisionIcon.spriteName = string.Format("{0}{1}", "LeaderboardDivision", _division);
        _divisionName.text = DataManager.Instance.Leaderboard.ConvertDivisionToString(_division);

        LeaderboardDataManager.DivisionLimits limits = DataManager.Instance.Leaderboard.GetDivisionLimits(_division);

        // Division1 gets a fixed upper bound of 100000 for display.
        if (_division == LeaderboardDataManager.LeaderboardDivisions.Division1)
            limits.UpperLimit = 100000;  // Infinity
        
        // A lower limit of -1 is shown as 0.
        if(limits.LowerLimit == -1)
            limits.LowerLimit = 0;

		// The upper limit is shown minus one. For example, limits 500 and 1000 display as
		// "500-999".
		_divisionLimits.text = string.Format("{0}-{1}", limits.LowerLimit, (limits.UpperLimit - 1));
	}
}
