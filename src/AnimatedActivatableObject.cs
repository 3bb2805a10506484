using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatedActivatableObject : ActivatableObject {

    private const string ANIMATION_ACTIVATE = "Activate";

    /// <summary>
    /// Sound to play when the object is activated.
    /// </summary>
    public SoundEffectManager _activatedSound;

    /// <summary>
    /// Effect to play when the object is activated.
    /// </summary>
    public ParticleSystem _activatedEffect;

    /// <summary>
    /// Sound to play when the object is activating.
    /// </summary>
    public SoundEffectManager _activatingSound;

    /// <summary>
    /// Effect to play when the object is activating.
    /// </summary>
    public ParticleSystem _activatingEffect;

    /// <summary>
    /// Sound to play when the object is deactivating.
    /// </summary>
    public SoundEffectManager _deactivatingSound;

    /// <summary>
    /// Effect to play when the object is deactivating.
    /// </summary>
    public ParticleSystem _deactivatingEffect;

    /// <summary>
    /// Sound to play when the object is deactivated.
    /// </summary>
    public SoundEffectManager _deactivatedSound;

    /// <summary>
    /// Effect to play when the object is deactivated.
    /// </summary>
    public ParticleSystem _deactivatedEffect;

    //
    // Components
    //

    private Animator _animator;

    public override void Activate() {
        IsActivated = true;

        _animator.SetBool(ANIMATION_ACTIVATE, IsActivated);

        // Deactivate if requested.
        if (_autoDeactivate) {
            Deactivate();
        }
    }

    protected override void DeactivateNow() {
        IsActivated = false;

        _animator.SetBool(ANIMATION_ACTIVATE, IsActivated);
    }

    private void PlayEffect(ParticleSystem effect) {
        if (effect != null) {
            effect.Play(true);
        }
    }

    private void StopEffect(ParticleSystem effect) {
        // Stop loopable effects.
        if (effect != null && effect.loop) {
            effect.Stop(true);
        }
    }

    private void PlaySound(SoundEffectManager sfx) {
        if (sfx != null) {
            sfx.Play();
        }
    }

    private void StopSound(SoundEffectManager sfx) {
        // Stop loopable effects.
        if (sfx != null && sfx.Looping) {
            sfx.Stop();
        }
    }

    protected void Awake() {
        _animator = GetComponent<Animator>();
    }

    protected void OnEnable() {
        // Gah! The enabling seems to give an routine exception.
        if (_animator == null) {
            return;
        }

        if (IsActivated) {
            Activate();
        }
        else {
            DeactivateNow();
        }
    }

    #region Animation triggeed Anim Events

    /// <summary>
    /// Called from within the animation curve. Plays sounds and effects specified.
    /// Can be made private, as AddEvent has found error in the call.
    /// </summary>
    public void OnActivating() {
        // Stop anything old.
        StopEffect(_deactivatedEffect);
        StopSound(_deactivatedSound);

        // Play.
        PlayEffect(_activatingEffect);
        PlaySound(_activatingSound);
    }

    /// <summary>
    /// Called from within the animation curve. Plays sounds and effects specified.
    /// Can be made private, as AddEvent has found error in the call.
    /// </summary>
    public void OnDeactivating() {
        // Stop anything old.
        StopEffect(_activatedEffect);
        StopSound(_activatedSound);

        // Play.
        PlayEffect(_deactivatingEffect);
        PlaySound(_deactivatingSound);
    }

    /// <summary>
    /// Called from within the animation curve. Plays sounds and effects specified.
    /// Can be made private, as AddEvent has found error in the call.
    /// </summary>
    public void OnActivated() {
        // Stop anything old.
        StopEffect(_activatingEffect);
        StopSound(_activatingSound);

        // Play.
        PlayEffect(_activatedEffect);
        PlaySound(_activatedSound);
    }

    /// <summary>
    /// Called from within the animation curve. Plays sounds and effects specified.
    /// Can be made private, as AddEvent has found error in the call.
    /// </summary>
    public void OnDeactivated() {
        // Stop anything old.
        StopEffect(_deactivatingEffect);
        StopSound(_deactivatingSound);

        // Play.
        PlayEffect(_deactivatedEffect);
        PlaySound(_deactivatedSound);
    }

    #endregion

}
