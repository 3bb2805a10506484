/*
 * Turns a chosen skin value into a skin prefab instance and keeps one live gameplay skin and one
 * display-only skin. Each ActivateSkin overload first tears down and destroys the previous
 * instance of its kind, then instantiates the matching prefab and calls SkinBase.ActivateSkin in
 * gameplay or display-only form. After each level load the saved SelectedSkin setting is read and
 * applied as the gameplay skin. CurrentSkin is shared by both paths.
 */
using UnityEngine;

public class SkinsHandler : MonoBehaviour
{
    /// <summary>
    /// Values are saved as ints under SelectedSkin, so their order matters: DefaultSkin is 0 and
    /// SantaSkin 7, and reordering changes which skin a saved value loads.
    /// </summary>
    public enum AvailableSkins
    {
        DefaultSkin,
        MetalSkin,
        NinjaSkin,
        AstronautSkin,
        PirateSkin,
        ZombieSkin,
        GangsterSkin,
        SantaSkin
    }

    /// <summary>
    /// Each prefab needs a SkinBase component on its root, because the activate methods call into
    /// it straight after instantiation.
    /// </summary>
    public GameObject _defaultSkinPrefab;
    public GameObject _metalSkinPrefab;
    public GameObject _ninjaSkinPrefab;
    public GameObject _astronautPrefab;
    public GameObject _piratePrefab;
    public GameObject _zombiePrefab;
    public GameObject _gangsterPrefab;
    public GameObject _santaPrefab;

    /// <summary>
    /// Holds the gameplay skin, while CurrentVisualSkinObject holds the display-only one; each is
    /// replaced independently.
    /// </summary>
    public SkinBase CurrentSkinObject { get; private set; }
    public SkinBase CurrentVisualSkinObject { get; private set; }

    /// <summary>
    /// Set by both overloads, so showing a display-only skin also changes this value.
    /// </summary>
    public AvailableSkins CurrentSkin { get; private set; }

    public void ActivateSkin(AvailableSkins skin)
    {
        // Removing first lets the old skin undo its extras, such as the ninja powerup, before the
        // new skin adds its own.
        DeactivateCurrentSkin();

        switch (skin)
        {
            case AvailableSkins.MetalSkin:
                ActivateMetalSkin();
                break;
            case AvailableSkins.NinjaSkin:
                ActivateNinjaSkin();
                break;
            case AvailableSkins.AstronautSkin:
                ActivateAstronautSkin();
                break;
            case AvailableSkins.PirateSkin:
                ActivatePirateSkin();
                break;
            case AvailableSkins.ZombieSkin:
                ActivateZombieSkin();
                break;
            case AvailableSkins.GangsterSkin:
                ActivateGangsterSkin();
                break;
            case AvailableSkins.SantaSkin:
                ActivateSantaSkin();
                break;
            // Values outside the enum, such as an out-of-range saved int, fall through to the
            // default skin.
            case AvailableSkins.DefaultSkin:
            default:
                ActivateDefaultSkin();
                break;
        }
    }

    public void ActivateSkin(GameObject phero, GameObject madu, AvailableSkins skin)
    {
        // Only the display instance is replaced; the gameplay skin stays active.
        DeactivateCurrentSkin(true);

        switch (skin)
        {
            case AvailableSkins.MetalSkin:
                ActivateMetalSkin(phero, madu);
                break;
            case AvailableSkins.NinjaSkin:
                ActivateNinjaSkin(phero, madu);
                break;
            case AvailableSkins.AstronautSkin:
                ActivateAstronautSkin(phero, madu);
                break;
            case AvailableSkins.PirateSkin:
                ActivatePirateSkin(phero, madu);
                break;
            case AvailableSkins.ZombieSkin:
                ActivateZombieSkin(phero, madu);
                break;
            case AvailableSkins.GangsterSkin:
                ActivateGangsterSkin(phero, madu);
                break;
            case AvailableSkins.SantaSkin:
                ActivateSantaSkin(phero, madu);
                break;
            case AvailableSkins.DefaultSkin:
            default:
                ActivateDefaultSkin(phero, madu);
                break;
        }
    }

    private void DeactivateCurrentSkin()
    {
        if (CurrentSkinObject != null)
        {
            // DeactivateSkin runs before Destroy so the skin can remove what it added to the
            // player while its fields are still intact. The reference is left set, and Unity's
            // null check reports it as null once the destroy has taken effect.
            CurrentSkinObject.DeactivateSkin();
            Destroy(CurrentSkinObject.gameObject);
        }
    }

    private void DeactivateCurrentSkin(bool skinDisplayOnly)
    {
        if (CurrentVisualSkinObject != null)
        {
            // The display path always passes true here, so the skin's display-only removal hook
            // runs.
            CurrentVisualSkinObject.DeactivateSkin(skinDisplayOnly);
            Destroy(CurrentVisualSkinObject.gameObject);
        }
    }

    #region Skin Switching Logic

    /// <summary>
    /// Every gameplay activate method follows the same steps: record CurrentSkin, instantiate the
    /// prefab, fetch its SkinBase and call the parameterless ActivateSkin, which targets
    /// GameManager's player and Madu.
    /// </summary>
    private void ActivateDefaultSkin()
    {
        CurrentSkin = AvailableSkins.DefaultSkin;
        GameObject ins = Instantiate(_defaultSkinPrefab) as GameObject;
        CurrentSkinObject = ins.GetComponent<SkinBase>();
        CurrentSkinObject.ActivateSkin();
    }

    /// <summary>
    /// Display counterpart with the same steps, except that the instance is stored as the visual
    /// skin and applied only to the given phero and madu.
    /// </summary>
    private void ActivateDefaultSkin(GameObject phero, GameObject madu)
    {
        CurrentSkin = AvailableSkins.DefaultSkin;
        GameObject ins = Instantiate(_defaultSkinPrefab) as GameObject;
        CurrentVisualSkinObject = ins.GetComponent<SkinBase>();
        CurrentVisualSkinObject.ActivateSkin(phero, madu, true);
    }

    private void ActivateMetalSkin()
    {
        CurrentSkin = AvailableSkins.MetalSkin;
        GameObject ins = Instantiate(_metalSkinPrefab) as GameObject;
        CurrentSkinObject = ins.GetComponent<SkinBase>();
        CurrentSkinObject.ActivateSkin();
    }

    private void ActivateMetalSkin(GameObject phero, GameObject madu)
    {
        CurrentSkin = AvailableSkins.MetalSkin;
        GameObject ins = Instantiate(_metalSkinPrefab) as GameObject;
        CurrentVisualSkinObject = ins.GetComponent<SkinBase>();
        CurrentVisualSkinObject.ActivateSkin(phero, madu, true);
    }

    /// <summary>
    /// For the ninja skin this also adds the sword and, outside MainMenu, the strong bandage
    /// powerup to the player.
    /// </summary>
    private void ActivateNinjaSkin()
    {
        CurrentSkin = AvailableSkins.NinjaSkin;
        GameObject ins = Instantiate(_ninjaSkinPrefab) as GameObject;
        CurrentSkinObject = ins.GetComponent<SkinBase>();
        CurrentSkinObject.ActivateSkin();
    }

    /// <summary>
    /// The display-only ninja skin uses the store sword model and adds no powerup.
    /// </summary>
    private void ActivateNinjaSkin(GameObject phero, GameObject madu)
    {
        CurrentSkin = AvailableSkins.NinjaSkin;
        GameObject ins = Instantiate(_ninjaSkinPrefab) as GameObject;
        CurrentVisualSkinObject = ins.GetComponent<SkinBase>();
        CurrentVisualSkinObject.ActivateSkin(phero, madu, true);
    }

    private void ActivateAstronautSkin()
    {
        CurrentSkin = AvailableSkins.AstronautSkin;
        GameObject ins = Instantiate(_astronautPrefab) as GameObject;
        CurrentSkinObject = ins.GetComponent<SkinBase>();
        CurrentSkinObject.ActivateSkin();
    }

    private void ActivateAstronautSkin(GameObject phero, GameObject madu)
    {
        CurrentSkin = AvailableSkins.AstronautSkin;
        GameObject ins = Instantiate(_astronautPrefab) as GameObject;
        CurrentVisualSkinObject = ins.GetComponent<SkinBase>();
        CurrentVisualSkinObject.ActivateSkin(phero, madu, true);
    }

    private void ActivatePirateSkin()
    {
        CurrentSkin = AvailableSkins.PirateSkin;
        GameObject ins = Instantiate(_piratePrefab) as GameObject;
        CurrentSkinObject = ins.GetComponent<SkinBase>();
        CurrentSkinObject.ActivateSkin();
    }

    private void ActivatePirateSkin(GameObject phero, GameObject madu)
    {
        CurrentSkin = AvailableSkins.PirateSkin;
        GameObject ins = Instantiate(_piratePrefab) as GameObject;
        CurrentVisualSkinObject = ins.GetComponent<SkinBase>();
        CurrentVisualSkinObject.ActivateSkin(phero, madu, true);
    }

    private void ActivateZombieSkin()
    {
        CurrentSkin = AvailableSkins.ZombieSkin;
        GameObject ins = Instantiate(_zombiePrefab) as GameObject;
        CurrentSkinObject = ins.GetComponent<SkinBase>();
        CurrentSkinObject.ActivateSkin();
    }

    private void ActivateZombieSkin(GameObject phero, GameObject madu)
    {
        CurrentSkin = AvailableSkins.ZombieSkin;
        GameObject ins = Instantiate(_zombiePrefab) as GameObject;
        CurrentVisualSkinObject = ins.GetComponent<SkinBase>();
        CurrentVisualSkinObject.ActivateSkin(phero, madu, true);
    }

    private void ActivateGangsterSkin()
    {
        CurrentSkin = AvailableSkins.GangsterSkin;
        GameObject ins = Instantiate(_gangsterPrefab) as GameObject;
        CurrentSkinObject = ins.GetComponent<SkinBase>();
        CurrentSkinObject.ActivateSkin();
    }

    private void ActivateGangsterSkin(GameObject phero, GameObject madu)
    {
        CurrentSkin = AvailableSkins.GangsterSkin;
        GameObject ins = Instantiate(_gangsterPrefab) as GameObject;
        CurrentVisualSkinObject = ins.GetComponent<SkinBase>();
        CurrentVisualSkinObject.ActivateSkin(phero, madu, true);
    }

    /// <summary>
    /// The Santa skin adds no extras, so only the texture and bump effect settings on its prefab
    /// matter.
    /// </summary>
    private void ActivateSantaSkin()
    {
        CurrentSkin = AvailableSkins.SantaSkin;
        GameObject ins = Instantiate(_santaPrefab) as GameObject;
        CurrentSkinObject = ins.GetComponent<SkinBase>();
        CurrentSkinObject.ActivateSkin();
    }

    private void ActivateSantaSkin(GameObject phero, GameObject madu)
    {
        CurrentSkin = AvailableSkins.SantaSkin;
        GameObject ins = Instantiate(_santaPrefab) as GameObject;
        CurrentVisualSkinObject = ins.GetComponent<SkinBase>();
        CurrentVisualSkinObject.ActivateSkin(phero, madu, true);
    }

    #endregion Skin Switching Logic

    #region Unity Methods
    protected void OnEnable()
    {
        if (GameManager.Instance.Player == null || GameManager.Instance.Madu == null) { return; }
    }

    /// <summary>
    /// Runs after each level loads, so the gameplay skin is rebuilt against that level's player and
    /// Madu.
    /// </summary>
    protected void OnLevelWasLoaded(int level)
    {
        // A missing setting defaults to 0, which is DefaultSkin; ActivateSkin then sets
        // CurrentSkin again to the same value.
        CurrentSkin = (SkinsHandler.AvailableSkins)DataManager.Instance.GameSettings.Get<int>("SelectedSkin", 0);
        ActivateSkin(CurrentSkin);
    }
    #endregion Unity Methods
}
