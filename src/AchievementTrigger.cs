/*
 * A trigger volume that increments its configured achievement each time a collider tagged Player
 * enters; a None setting logs an error and destroys the object.
 */
using UnityEngine;

public class AchievementTrigger : MonoBehaviour
{
	public AchievementsManager.Achievement _achievement;

	protected void OnEnable()
	{
		if (_achievement == AchievementsManager.Achievement.None)
		{
			Debug.LogError(string.Format("Achievement cannot be set to none in gameObject: {0}", gameObject.name));
			Destroy(gameObject);
		}
	}

	protected void OnTriggerEnter(Collider collide)
	{
		if (collide.tag == "Player")
		{
			DataManager.Instance.Achievements.IncrementAchievement(_achievement);
		}
	}
}
