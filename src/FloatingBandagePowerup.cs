/*
 * Spawns a floating bandage at this object and ties it to this rigidbody with a spring joint
 * anchored at the BandagePoint child. While active, FixedUpdate pushes the bandage upward and
 * redraws the line between it and the anchor, so the spring holds it aloft. It ends through the
 * base DestroyPowerup when its own hit points run out, when it is tapped, or when a finite
 * lifetime expires. Removal hides the bandage, plays its pop effect and sound, and destroys it
 * once the particles finish.
 */
using TouchScript.Gestures;

using UnityEngine;

/// <summary>
/// Powerp that leaves a bandage behind when placed at a certain position.
/// The bandage floats into the air upon placement.
/// This bandage can also be attached to by the player.
/// </summary>
public class FloatingBandagePowerup : PowerupBase
{
    private const string BANDAGE_POINT = "BandagePoint";
    private const string POP_EFFECT = "PopEffect";

    public bool _makeInfinite;
    public GameObject _floatingBandagePrefab;
    public float _upForce = 20;

    private GameObject _floatingBandageInstance;
    private Rigidbody _floatingBandageRigidBody;
    private Transform _floatingTrans;
    private LineRenderer _floatingLineRenderer;

    private Transform _bandagePoint;
    private SpringJoint _floatingBandageSpring;
    private PlayerHitPoints _floatingHitPoints;

    private bool _applyForceUp;
    private TapGesture _floatingBandageTapGesture;

    protected override void SetPowerupLifeTime()
    {
        if (_makeInfinite)
        {
            IsInfinite = true;
        }
        else
        {
            LifeTimeSeconds = Constants.POWERUP_TIME_FLOATING_BANDAGE;
        }
    }

    protected override void ApplyPowerup()
    {
        // Instantiate our floating bandage
        _floatingBandageInstance = Instantiate(_floatingBandagePrefab) as GameObject;
        _floatingBandageRigidBody = _floatingBandageInstance.rigidbody;
        _floatingBandageTapGesture = _floatingBandageInstance.GetComponent<TapGesture>();
        _floatingBandageTapGesture.Tapped += OnFloatingBandageTapped;

        _floatingTrans = _floatingBandageInstance.transform;
        Transform trans = transform;
        _floatingTrans.position = trans.position;

        // Find the connection point on the robot to attach the floating bandage
        _bandagePoint = trans.FindChild(BANDAGE_POINT);

        // Enable their hitpoints
        _floatingHitPoints = _floatingBandageInstance.GetComponent<PlayerHitPoints>();
        _floatingHitPoints.OnHit += OnHit;

        _floatingBandageSpring = _floatingBandageInstance.GetComponent<SpringJoint>();
        _floatingBandageSpring.autoConfigureConnectedAnchor = false;
        // BandagePoint is looked up as a direct child, so its localPosition is in this body's
        // local space, the space connectedAnchor uses. Auto-configure is off so the anchor is not
        // recomputed.
        _floatingBandageSpring.connectedAnchor = _bandagePoint.localPosition;
        _floatingBandageSpring.connectedBody = rigidbody;

        _floatingLineRenderer = _floatingBandageInstance.GetComponent<LineRenderer>();
        // Draws the line once right away so it is correct before the first physics step.
        UpdateBandageLine();
        _applyForceUp = true;
    }

    protected override void RemovePowerup()
    {
        MeshRenderer floatingMeshRenderer = _floatingBandageInstance.GetComponent<MeshRenderer>();
        GameObject popEffect = _floatingBandageInstance.FindChild(POP_EFFECT);
        ParticleSystem popEffectParticles = popEffect.GetComponent<ParticleSystem>();
        SoundEffectManager soundEffectManager = popEffect.GetComponent<SoundEffectManager>();

        // Cleared first so FixedUpdate stops pushing the bandage and redrawing the line once the
        // spring is gone.
        _applyForceUp = false;
        _floatingHitPoints.OnHit -= OnHit;

        Destroy(_floatingBandageSpring);
        _floatingLineRenderer.enabled = false;
        floatingMeshRenderer.enabled = false;
        popEffectParticles.Play(true);
        soundEffectManager.Play();
        // Both renderers are hidden so only the pop shows. The object outlives the particle
        // duration by 0.1 seconds.
        Destroy(_floatingBandageInstance, popEffectParticles.duration + 0.1f);   
    }

    public void UpdateBandageLine()
    {
        _floatingLineRenderer.SetPosition(0, _floatingTrans.position);
        _floatingLineRenderer.SetPosition(1, _bandagePoint.position);
    }

    protected void FixedUpdate()
    {
        if (_applyForceUp)
        {
            // Continuous force applied every physics step; the spring's pull back toward the
            // anchor balances it.
            _floatingBandageRigidBody.AddForce(Vector3.up * _upForce);
            UpdateBandageLine();
        }
    }

    private void OnHit()
    {
        // Checked with <= rather than == because a hit larger than the remaining points goes below
        // zero. For example, 1 point minus a hit of 2 leaves -1.
        if (_floatingHitPoints.CurrentHitPoints <= 0)
        {
            DestroyPowerup();
        }
    }

    private void OnFloatingBandageTapped(object sender, System.EventArgs e)
    {
        // Unity's Destroy is deferred to the end of the frame, so this unsubscribe still runs
        // after DestroyPowerup.
        DestroyPowerup();
        _floatingBandageTapGesture.Tapped -= OnFloatingBandageTapped;
    }
}
