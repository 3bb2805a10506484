/*
 * A pickup that spins in place. It removes itself on enable when the player is not signed in to
 * GoogleGameService, when its achievement is unset or unknown, or when its coin flag is already
 * stored. When a collider tagged Player enters, it hides itself and stops its effects. It then
 * records the achievement, stores a persisted flag in GameSettings and saves, and destroys the
 * object once the sound or particles have had time to finish.
 */
using UnityEngine;

public class AchievementModel : MonoBehaviour
{
	public const string ACHIEVEMENT_PHERO_COIN = "AchievementPheroCoin";
	public const string ACHIEVEMENT_MADU_COIN = "AchievementMaduCoin";
	
	/// <summary>
	/// Chooses which flag key and achievement this pickup updates; only the two coin values are
	/// handled, and ShowModel destroys the object for any other value.
	/// </summary>
	public AchievementsManager.Achievement _achievement;

	private SoundEffectManager _collectSound;
	private float _rotateSpeed = 100f;

	private void IncrementAchievement()
	{
		SoundEffectManager soundEffectManager = GetComponent<SoundEffectManager>();
		soundEffectManager.Play();

		MeshRenderer meshRend = GetComponentInChildren<MeshRenderer>();
		// Hiding the child mesh and disabling the collider right away stops another trigger from
		// repeating the increment while the delayed Destroy is pending.
		meshRend.enabled = false;
		collider.enabled = false;

		switch (_achievement)
		{
			case AchievementsManager.Achievement.Phero3DPrintCoin:
				DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.Phero3DPrintCoin);
				DataManager.Instance.GameSettings.Set<bool>(ACHIEVEMENT_PHERO_COIN, true);
				break;

			case AchievementsManager.Achievement.Madu3DPrintCoin:
				DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.Madu3DPrintCoin);
				DataManager.Instance.GameSettings.Set<bool>(ACHIEVEMENT_MADU_COIN, true);
				break;
		}

		// The flag saved here is what ShowModel checks, so this coin is removed the next time it
		// is enabled.
		DataManager.Instance.SaveAllLocal();

		MeshRenderer _meshRenderer = GetComponent<MeshRenderer>(); 
		_meshRenderer.enabled = false;

		ParticleSystem _particleSystem = GetComponent<ParticleSystem>();
		_particleSystem.Stop(true);

		// The delay is the longer of the sound plus 0.01 s or twice the particle duration; e.g.
		// sound 1.5 s and particles 1 s gives 1.51 s, while sound 0.5 s and particles 1 s gives 2
		// s.
		if (soundEffectManager.SoundDuration > _particleSystem.duration)
		{
			Destroy(gameObject, soundEffectManager.SoundDuration + 0.01f);
		}
		else
		{
			Destroy(gameObject, _particleSystem.duration * 2);
		}
	}

	private void ShowModel()
	{
		if (!SignInManager.Instance.GoogleGameService.IsSignedIn)
		{
			Destroy(gameObject);
		}

		switch (_achievement)
		{
			case AchievementsManager.Achievement.None:
				Destroy(gameObject);
				break;

			case AchievementsManager.Achievement.Phero3DPrintCoin:
				if (DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_PHERO_COIN, false))
				{
					Destroy(gameObject);
				}
				break;

			case AchievementsManager.Achievement.Madu3DPrintCoin:
				if (DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_MADU_COIN, false))
				{
					Destroy(gameObject);
				}
				break;

			default:
				Destroy(gameObject);
				break;
		}
	}

	protected void Awake()
	{
		_collectSound = GetComponent<SoundEffectManager>();
	}

	protected void OnEnable()
	{
		ShowModel();
	}

	protected void Update()
	{
		transform.Rotate(Vector3.right * _rotateSpeed * Time.deltaTime);
	}

	protected void OnTriggerEnter(Collider collide)
	{
		if (collide.tag == "Player")
		{
			IncrementAchievement();
			_collectSound.Play();
		}
	}
}
