/*
 * Holds the four labels of one leaderboard row, and SetLeaderboardItem fills all of them from a
 * rank, nickname, step count and score.
 */
using UnityEngine;

public class UILeaderboardItem : MonoBehaviour
{
	public UILabel _rankIDLabel = null;

	public UILabel _nicknameLabel = null;

	public UILabel	_stepsLabel = null;

	public UILabel	_scoreLabel = null;

	public void SetLeaderboardItem(int rankID, string nickname, int steps, int score)
	{
		_rankIDLabel.text = rankID.ToString ();
		_nicknameLabel.text = nickname;
		_stepsLabel.text = steps.ToString ();
		_scoreLabel.text = score.ToString ();
	}
}
