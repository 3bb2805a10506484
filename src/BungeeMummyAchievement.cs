/*
 * Eleven letter pickups that share one persisted progress record. Each pickup spins and removes
 * itself on enable when the player is not signed in or its letter's flag is already stored. When a
 * collider tagged Player touches a pickup, it hides and stores its letter's flag. The first time
 * each flag is set, a shared counter in GameSettings goes up, and then everything is saved
 * locally. Once that counter reaches ACHIEVEMENT_UNLOCK_ON_COUNTER, the BungeeMummy achievement is
 * incremented. ShowModel reads the same keys IncrementAchievement writes, so every instance sees
 * the same progress.
 */
using UnityEngine;

public class BungeeMummyAchievement : MonoBehaviour
{
    /// <summary>
    /// One bool key per letter, set to true the first time that letter is collected and read by
    /// ShowModel to hide letters already taken.
    /// </summary>
    public const string ACHIEVEMENT_B1 = "AchievementB1";
    public const string ACHIEVEMENT_U2 = "AchievementU2";
    public const string ACHIEVEMENT_N3 = "AchievementN3";
    public const string ACHIEVEMENT_G4 = "AchievementG4";
    public const string ACHIEVEMENT_E5 = "AchievementE5";
    public const string ACHIEVEMENT_E6 = "AchievementE6";
    public const string ACHIEVEMENT_M7 = "AchievementM7";
    public const string ACHIEVEMENT_U8 = "AchievementU8";
    public const string ACHIEVEMENT_M9 = "AchievementM9";
    public const string ACHIEVEMENT_M10 = "AchievementM10";
    public const string ACHIEVEMENT_Y11 = "AchievementY11";
    /// <summary>
    /// Holds how many distinct letters have been counted; it only grows, because each increment is
    /// guarded by that letter's bool flag going from false to true.
    /// </summary>
    public const string ACHIEVEMENT_COUNTER = "BungeeMummyAchievementCount";
    /// <summary>
    /// Equals the number of letter keys, so with the counter starting from 0 the threshold is met
    /// once all eleven flags have been counted.
    /// </summary>
    public const int ACHIEVEMENT_UNLOCK_ON_COUNTER = 11;

    /// <summary>
    /// None is the unset inspector value, which OnEnable reports; each other member maps to one
    /// ACHIEVEMENT_ key in both switches.
    /// </summary>
    public enum BungeeMummyLetters
    {
        None,

        B1,
        U2,
        N3,
        G4,
        E5,
        E6,
        M7,
        U8,
        M9,
        M10,
        Y11
    }

    public BungeeMummyLetters _letter;

    private SoundEffectManager _collectSound;
    /// <summary>
    /// Degrees per second, scaled by Time.deltaTime in Update; e.g. at 50 frames per second each
    /// frame turns 100 × 0.02 = 2 degrees.
    /// </summary>
    private float _rotateSpeed = 100f;

	/// <summary>
	/// Hides the pickup and disables its collider first so it cannot be counted twice before the
	/// delayed Destroy runs. It then updates flag and counter and saves. Finally it checks the
	/// unlock threshold and schedules destruction after the sound or particles finish.
	/// </summary>
	private void IncrementAchievement()
	{
		SoundEffectManager soundEffectManager = GetComponent<SoundEffectManager>();
		soundEffectManager.Play();

		MeshRenderer meshRend = GetComponentInChildren<MeshRenderer>();
		meshRend.enabled = false;
		collider.enabled = false;

        // The counter is read once before the switch, so the prefix ++counter both stores the new
        // total and leaves it in the local for the threshold check; e.g. a stored 10 plus a new
        // letter writes 11.
        int counter = DataManager.Instance.GameSettings.Get<int>(ACHIEVEMENT_COUNTER, 0);

        switch (_letter)
        {
            case BungeeMummyLetters.B1:
                // A letter whose flag is already true changes nothing, so touching a duplicate of
                // a collected letter cannot inflate the counter; the other cases follow the same
                // pattern with their own keys.
                if (!DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_B1, false))
                {
                    DataManager.Instance.GameSettings.Set<bool>(ACHIEVEMENT_B1, true);
                    DataManager.Instance.GameSettings.Set<int>(ACHIEVEMENT_COUNTER, ++counter);
                }
                break;
            case BungeeMummyLetters.U2:
                if (!DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_U2, false))
                {
                    DataManager.Instance.GameSettings.Set<bool>(ACHIEVEMENT_U2, true);
                    DataManager.Instance.GameSettings.Set<int>(ACHIEVEMENT_COUNTER, ++counter);
                }
                break;
            case BungeeMummyLetters.N3:
                if (!DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_N3, false))
                {
                    DataManager.Instance.GameSettings.Set<bool>(ACHIEVEMENT_N3, true);
                    DataManager.Instance.GameSettings.Set<int>(ACHIEVEMENT_COUNTER, ++counter);
                }
                break;
            case BungeeMummyLetters.G4:
                if (!DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_G4, false))
                {
                    DataManager.Instance.GameSettings.Set<bool>(ACHIEVEMENT_G4, true);
                    DataManager.Instance.GameSettings.Set<int>(ACHIEVEMENT_COUNTER, ++counter);
                }
                break;
            case BungeeMummyLetters.E5:
                if (!DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_E5, false))
                {
                    DataManager.Instance.GameSettings.Set<bool>(ACHIEVEMENT_E5, true);
                    DataManager.Instance.GameSettings.Set<int>(ACHIEVEMENT_COUNTER, ++counter);
                }
                break;
            case BungeeMummyLetters.E6:
                if (!DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_E6, false))
                {
                    DataManager.Instance.GameSettings.Set<bool>(ACHIEVEMENT_E6, true);
                    DataManager.Instance.GameSettings.Set<int>(ACHIEVEMENT_COUNTER, ++counter);
                }
                break;
            case BungeeMummyLetters.M7:
                if (!DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_M7, false))
                {
                    DataManager.Instance.GameSettings.Set<bool>(ACHIEVEMENT_M7, true);
                    DataManager.Instance.GameSettings.Set<int>(ACHIEVEMENT_COUNTER, ++counter);
                }
                break;
            case BungeeMummyLetters.U8:
                if (!DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_U8, false))
                {
                    DataManager.Instance.GameSettings.Set<bool>(ACHIEVEMENT_U8, true);
                    DataManager.Instance.GameSettings.Set<int>(ACHIEVEMENT_COUNTER, ++counter);
                }
                break;
            case BungeeMummyLetters.M9:
                if (!DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_M9, false))
                {
                    DataManager.Instance.GameSettings.Set<bool>(ACHIEVEMENT_M9, true);
                    DataManager.Instance.GameSettings.Set<int>(ACHIEVEMENT_COUNTER, ++counter);
                }
                break;
            case BungeeMummyLetters.M10:
                if (!DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_M10, false))
                {
                    DataManager.Instance.GameSettings.Set<bool>(ACHIEVEMENT_M10, true);
                    DataManager.Instance.GameSettings.Set<int>(ACHIEVEMENT_COUNTER, ++counter);
                }
                break;
            case BungeeMummyLetters.Y11:
                if (!DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_Y11, false))
                {
                    DataManager.Instance.GameSettings.Set<bool>(ACHIEVEMENT_Y11, true);
                    DataManager.Instance.GameSettings.Set<int>(ACHIEVEMENT_COUNTER, ++counter);
                }
                break;
        }

        // Saving right after the writes keeps the flag and counter together, so a later ShowModel
        // sees the letter as collected.
        DataManager.Instance.SaveAllLocal();

        // Uses the local total, which already includes this letter when newly counted; e.g. 10
        // stored plus a new letter gives 11, which meets the threshold of 11 and increments
        // BungeeMummy.
        if (counter >= ACHIEVEMENT_UNLOCK_ON_COUNTER)
        {
            DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.BungeeMummy);
        }

        MeshRenderer _meshRenderer = GetComponent<MeshRenderer>(); 
		_meshRenderer.enabled = false;

		ParticleSystem _particleSystem = GetComponent<ParticleSystem>();
		_particleSystem.Stop(true);

		// Same delay rule as the coin pickup: sound 2 s and particles 0.5 s gives 2.01 s, while
		// sound 0.3 s and particles 0.5 s gives 1 s.
		if (soundEffectManager.SoundDuration > _particleSystem.duration)
		{
			Destroy(gameObject, soundEffectManager.SoundDuration + 0.01f);
		}
		else
		{
			Destroy(gameObject, _particleSystem.duration * 2);
		}
    }

    /// <summary>
    /// Each branch only decides whether to destroy the object. A letter stays only when the player
    /// is signed in and its flag is still false or missing, since Get falls back to false.
    /// </summary>
    private void ShowModel()
    {
        if (!SignInManager.Instance.GoogleGameService.IsSignedIn)
        {
            Destroy(gameObject);
        }

        switch (_letter)
        {
            case BungeeMummyLetters.None:
                Destroy(gameObject);
                break;
            case BungeeMummyLetters.B1:
                if (DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_B1, false))
                {
                    Destroy(gameObject);
                }
                break;
            case BungeeMummyLetters.U2:
                if (DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_U2, false))
                {
                    Destroy(gameObject);
                }
                break;
            case BungeeMummyLetters.N3:
                if (DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_N3, false))
                {
                    Destroy(gameObject);
                }
                break;
            case BungeeMummyLetters.G4:
                if (DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_G4, false))
                {
                    Destroy(gameObject);
                }
                break;
            case BungeeMummyLetters.E5:
                if (DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_E5, false))
                {
                    Destroy(gameObject);
                }
                break;
            case BungeeMummyLetters.E6:
                if (DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_E6, false))
                {
                    Destroy(gameObject);
                }
                break;
            case BungeeMummyLetters.M7:
                if (DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_M7, false))
                {
                    Destroy(gameObject);
                }
                break;
            case BungeeMummyLetters.U8:
                if (DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_U8, false))
                {
                    Destroy(gameObject);
                }
                break;
            case BungeeMummyLetters.M9:
                if (DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_M9, false))
                {
                    Destroy(gameObject);
                }
                break;
            case BungeeMummyLetters.M10:
                if (DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_M10, false))
                {
                    Destroy(gameObject);
                }
                break;
            case BungeeMummyLetters.Y11:
                if (DataManager.Instance.GameSettings.Get<bool>(ACHIEVEMENT_Y11, false))
                {
                    Destroy(gameObject);
                }
                break;
            // Reached only for values outside the declared members, for example a cast integer,
            // and removes such pickups.
            default:
                Destroy(gameObject);
                break;
        }
    }

    protected void Awake()
    {
        _collectSound = GetComponent<SoundEffectManager>();
    }

    /// <summary>
    /// A None letter is logged here and then destroyed through the None case in ShowModel.
    /// </summary>
    protected void OnEnable()
    {
        if (_letter == BungeeMummyLetters.None)
        {
            Debug.LogError(string.Format("Letter cannot be none in GameObject {0}", gameObject.name));
        }

        ShowModel();
    }

    protected void Update()
    {
        // Spins about the negative Y axis, independent of frame rate through Time.deltaTime.
        transform.Rotate(Vector3.down * _rotateSpeed * Time.deltaTime);
    }

    protected void OnTriggerEnter(Collider collide)
	{
		// Only colliders tagged Player collect the letter; any other object entering the trigger
		// is ignored.
		if (collide.tag == "Player")
		{
            IncrementAchievement();
            _collectSound.Play();
        }
	}
}
