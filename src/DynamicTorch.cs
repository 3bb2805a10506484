/*
 * Fades a torch's particle and light colour toward a target in a coroutine, in edit mode as well
 * as play mode. Activate starts the flame and fades up to _activatedColour; DeactivateNow fades to
 * black and only then stops the particles, light and sound.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class DynamicTorch : ActivatableObject
{
    public Color _torchColour = Color.black;

    private Color _activatedColour;

    private ParticleSystem _particles;
    private Light _light;

    private SoundEffectManager _sfx;

    /// <summary>
    /// These flags let a new fade stop a running one: the newcomer sets _stopChangingColour and
    /// waits each frame until the old coroutine clears _isChangingColour.
    /// </summary>
    private bool _isChangingColour;
    private bool _stopChangingColour;

    public override void Activate()
    {
        IsActivated = true;
        StartCoroutine(SwitchTorchColour(_activatedColour, true));

        if (_autoDeactivate)
        {
            Deactivate();
        }
    }

    protected override void DeactivateNow()
    {
        IsActivated = false;
        StartCoroutine(SwitchTorchColour(Color.black, false));
    }

    private void SetActivatedColour(Color newColor)
    {
        _activatedColour = newColor;
        StartCoroutine(SwitchTorchColour(newColor, true));
    }

    private void SetColour(Color newColour)
    {
        _torchColour = newColour;

        _particles.startColor = _torchColour;
        _light.color = _torchColour;
    }

    private IEnumerator SwitchTorchColour(Color newColour, bool activate)
    {
        if (_isChangingColour)
        {
            _stopChangingColour = true;
            while (_isChangingColour)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        _isChangingColour = true;

        if (activate)
        {
            _particles.Play(true);
            _light.enabled = true;
            _sfx.Play();
        }

        // Each frame closes a Time.deltaTime share of the remaining gap, so at 60 fps about 1/60
        // of it, and the change slows as the colour nears the target.
        Color currentColour = _torchColour;
        while (currentColour != newColour)
        {
            currentColour = Color.Lerp(currentColour, newColour, Time.deltaTime);
            SetColour(currentColour);
            yield return new WaitForEndOfFrame();

            // Checked after the yield, so a fade that is being replaced still applies one more
            // step.
            if (_stopChangingColour)
            {
                _isChangingColour = false;
                _stopChangingColour = false;
                yield break;
            }
        }

        if (!activate)
        {
            _particles.Stop(true);
            _light.enabled = false;
            _sfx.Stop();
        }

        _isChangingColour = false;
    }

    protected void Awake()
    {
        _particles = GetComponentInChildren<ParticleSystem>();
        _light = GetComponentInChildren<Light>();
        _sfx = GetComponentInChildren<SoundEffectManager>();
    }

    protected void OnEnable()
    {
        // SetColour overwrites _torchColour during fades, so this copies whatever colour the torch
        // last showed.
        _activatedColour = _torchColour;

        if (IsActivated) Activate();
        else Deactivate();
    }
}
