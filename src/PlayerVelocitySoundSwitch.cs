using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches the sounds for the player's SoundEffectPlayRandomOnCollide component when the player is velocity exceeds a certain amount.
/// </summary>
public class PlayerVelocitySoundSwitch : MonoBehaviour
{
    public List<AudioClip> _velocityGreaterClips;
    public float _velocityGreaterThan = 20;

    private SoundEffectPlayRandomOnCollide _randomSound;
    private List<AudioClip> _defaultClips;

    protected void Awake()
    {
        _randomSound = GetComponent<SoundEffectPlayRandomOnCollide>();
        _defaultClips = _randomSound._soundEffects;
    }

    protected void FixedUpdate()
    {
        if (_randomSound.AudioSource.isPlaying)
        {
            return;
        }

        if (rigidbody.velocity.magnitude >= _velocityGreaterThan)
        {
            _randomSound._soundEffects = _velocityGreaterClips;
        }
        else
        {
            _randomSound._soundEffects = _defaultClips;
        }
    }
}
