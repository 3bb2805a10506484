/*
 * Shows the inspector-set reward amount in the first child label when enabled.
 */
using UnityEngine;

public class UILeaderboardRewardsAmount : MonoBehaviour 
{
	public int _rewardAmount;

	protected void OnEnable()
	{
		var label = GetComponentInChildren<UILabel>();
		label.text = _rewardAmount.ToString();
	}
}
