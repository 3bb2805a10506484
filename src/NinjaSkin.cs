/*
 * Puts a sword model on the character's back and, during gameplay, gives the player a strong
 * bandage powerup that is added back after each respawn if it is missing. Display-only mode
 * attaches just the store sword model to the given phero and adds no powerup.
 */
using UnityEngine;

public class NinjaSkin : SkinBase
{

    private const string YAWN_ANIMATION = "Yawn";

    public GameObject _ninjaSwordsPrefab;
    public GameObject _ninjaSwordsStorePrefab;
    public GameObject _strongBandageEffect;
    public GameObject _bandageHitSfx;
    public Material _strongBandageMaterial;

    private Transform _ninjaSwordInstance;
    private Transform _ninjaSwordStoreInstance;

    protected override void ApplySkinExtra()
    {
        // With a null phero, AddNinjaVisual finds the attach point by tag anywhere in the scene.
        ApplySkinExtra(null, null, false);
    }

    protected override void ApplySkinExtra(GameObject phero, GameObject madu, bool skinDisplayOnly)
    {
        if (!skinDisplayOnly)
        {
            _ninjaSwordInstance = (Instantiate(_ninjaSwordsPrefab) as GameObject).transform;

            AddNinjaVisual(phero, _ninjaSwordInstance);

            // In the MainMenu level only the sword is shown; the powerup and the respawn handler
            // are skipped.
            if (Application.loadedLevelName == "MainMenu")
            {
                return;
            }

            AddStrongBandagePowerup();

            // Each apply adds one handler, and RemoveSkinExtra(false) takes it off again.
            GameManager.Instance.Player.GetComponent<PlayerHitPoints>().OnRespawn += OnPlayerRespawn;
        }
        else
        {
            _ninjaSwordStoreInstance = (Instantiate(_ninjaSwordsStorePrefab) as GameObject).transform;

            AddNinjaVisual(phero, _ninjaSwordStoreInstance);
        }
    }

    protected override void RemoveSkinExtra()
    {
        RemoveSkinExtra(false);
    }

    protected override void RemoveSkinExtra(bool skinDisplayOnly)
    {
        if (!skinDisplayOnly)
        {
            StrongBandagePowerup powerup = GameManager.Instance.Player.GetComponent<StrongBandagePowerup>();
            // The null checks cover a removal after the MainMenu early return, when no powerup was
            // added.
            if (powerup != null) powerup.DestroyPowerup();

            PlayerHitPoints hitPoints = GameManager.Instance.Player.GetComponent<PlayerHitPoints>();
            if (hitPoints != null) hitPoints.OnRespawn -= OnPlayerRespawn;

            if (_ninjaSwordInstance != null) Destroy(_ninjaSwordInstance.gameObject);
        }
        else
        {
            if (_ninjaSwordStoreInstance != null) Destroy(_ninjaSwordStoreInstance.gameObject);
        }
    }

    private void AddStrongBandagePowerup()
    {
        StrongBandagePowerup powerup = GameManager.Instance.Player.AddComponent<StrongBandagePowerup>();
        // Marked as a skin powerup and as infinite before StartPowerup runs, so these settings are
        // in place when it starts.
        powerup.IsSkinPowerUp = true;
        powerup._strongBandageMaterial = _strongBandageMaterial;
        powerup._strongBandageEffectPrefab = _strongBandageEffect;
        powerup._bandageHitSfx = _bandageHitSfx;
        powerup._makeInfinite = true;
        powerup.StartPowerup();
    }

    private void AddNinjaVisual(GameObject phero, Transform modelInstance)
    {
        if (phero == null) modelInstance.parent = GameObject.FindGameObjectWithTag("ItemEquipmentLocationBack").transform;
        else modelInstance.parent = phero.FindChildByTag("ItemEquipmentLocationBack").transform;

        // Zeroes the local transform so the model sits exactly on the attach point at its own
        // scale.
        modelInstance.localPosition = Vector3.zero;
        modelInstance.localRotation = Quaternion.Euler(Vector3.zero);
        modelInstance.localScale = new Vector3(1, 1, 1);
    }

    private void OnPlayerRespawn()
    {
        // The skin's powerup outlives the player's death, so it is only added again when gone
        if (GameManager.Instance.Player.GetComponent<StrongBandagePowerup>() == null) AddStrongBandagePowerup();
    }
}
