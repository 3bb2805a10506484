/*
 * Awards the enemy achievements when the enemy on this object dies, choosing them from the enemy
 * kind set in the inspector: every kill counts towards Punisher, snakes also towards SnakeSmash.
 */
using UnityEngine;

public class EnemyAchievementsHandler : MonoBehaviour
{
	public enum Enemies
	{
		Snake,
		Scorpion
	}

	public Enemies _enemy;

	private EnemyHitPoints _enemyHitPoints;

	protected void Awake()
	{
		_enemyHitPoints = GetComponent<EnemyHitPoints>();
		_enemyHitPoints.OnEnemyDeath += OnEnemyDeath;
	}

	private void OnEnemyDeath()
	{
		AchievementsManager achievements = DataManager.Instance.Achievements;
		achievements.IncrementAchievement(AchievementsManager.Achievement.Punisher1);
		achievements.IncrementAchievement(AchievementsManager.Achievement.Punisher2);
		achievements.IncrementAchievement(AchievementsManager.Achievement.Punisher3);

		if (_enemy == Enemies.Snake)
		{
			achievements.IncrementAchievement(AchievementsManager.Achievement.SnakeSmash1);
			achievements.IncrementAchievement(AchievementsManager.Achievement.SnakeSmash2);
			achievements.IncrementAchievement(AchievementsManager.Achievement.SnakeSmash3);
		}
	}
}
