/*
 * Base for character skins. ActivateSkin sets optional textures on the Tut character and on Madu's
 * body, then either runs the display-only extras or, for gameplay, adds, updates or removes the
 * player's bump effect before running the subclass's extras. DeactivateSkin routes to the matching
 * removal hook.
 */
using UnityEngine;

public abstract class SkinBase : MonoBehaviour
{
    private const string MADU_BODY = "MaduBody";
    // For TUT
    public bool _hasTutSkin;
    public Texture2D _tutSkin;

    // For MADU
    public bool _hasMaduSkin;
    public Texture2D _maduSkin;

    // ParticleEffectPlayOnCollide
    public bool _hasBumpEffect;
    public GameObject _bumpEffect;
    /// <summary>
    /// Casting -1 sets every bit, so by default the bump effect reacts to all layers.
    /// </summary>
    public LayerMask _bumpEffectWith = (LayerMask)(-1);

    protected abstract void ApplySkinExtra();
    protected abstract void ApplySkinExtra(GameObject phero, GameObject madu, bool skinDisplayOnly);
    protected abstract void RemoveSkinExtra();
    protected abstract void RemoveSkinExtra(bool skinDisplayOnly);

    public void ActivateSkin(GameObject phero, GameObject madu, bool skinDisplayOnly)
    {
        if (_hasTutSkin)
        {
            ChangeTut(phero, _tutSkin);
        }

        if (_hasMaduSkin)
        {
            // madu must be non-null whenever _hasMaduSkin is set.
            ChangeMadu(madu.FindChild(MADU_BODY), _maduSkin);
        }

        // Display-only activation returns here and never touches the player's collision component.
        if (skinDisplayOnly)
        {
            ApplySkinExtra(phero, madu, true);
            return;
        }

        // Read before the branch so that both adding and removing act on the component already
        // present.
        ParticleEffectPlayOnCollide collisionEffect = GameManager.Instance.Player.GetComponent<ParticleEffectPlayOnCollide>();

        if (_hasBumpEffect)
        {
            if (collisionEffect == null)
            {
                collisionEffect = GameManager.Instance.Player.AddComponent<ParticleEffectPlayOnCollide>();
            }

            collisionEffect._effectWith = _bumpEffectWith;
            collisionEffect._collisionEffectPrefab = _bumpEffect;
        }
        else
        {
            // Without collision effect, we just destroy the component;
            if (collisionEffect != null) Destroy(collisionEffect);
        }
        
        ApplySkinExtra();
    }

    public void ActivateSkin()
    {
        this.ActivateSkin(GameManager.Instance.Player, GameManager.Instance.Madu.FindChild(MADU_BODY), false);
    }

    public void DeactivateSkin()
    {
        RemoveSkinExtra();
    }

    /// <summary>
    /// false goes to the parameterless hook, the same one DeactivateSkin() uses.
    /// </summary>
    public void DeactivateSkin(bool skinDisplayOnly)
    {
        if (skinDisplayOnly)
        {
            RemoveSkinExtra(true);
        }
        else
        {
            RemoveSkinExtra();
        }
    }

    private void ChangeTut(GameObject character, Texture2D skin)
    {
        SkinnedMeshRenderer[] renderers = character.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer r in renderers)
        {
            // Reading material gives this renderer its own material instance, so the texture
            // change stays on this renderer.
            r.material.mainTexture = skin;
        }
    }

    private void ChangeMadu(GameObject character, Texture2D skin)
    {
        MeshRenderer[] renderers = character.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer r in renderers)
        {
            r.material.mainTexture = skin;
        }
    }
}
