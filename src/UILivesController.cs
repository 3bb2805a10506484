/*
 * Shows the level's remaining lives. UpdateCount re-reads LevelProperties and runs once in Awake.
 */
using UnityEngine;

public class UILivesController : MonoBehaviour 
{
	private int _livesCount;
	private UILabel _livesCountLabel;

	public void UpdateCount ()
	{
		_livesCountLabel.text = GameManager.Instance.LevelProperties.LivesRemaining.ToString();
	}
	
	protected void Awake()
	{
		var go = transform.gameObject;
		_livesCountLabel = go.GetComponentInChildren<UILabel>();
		UpdateCount ();
	}
}
