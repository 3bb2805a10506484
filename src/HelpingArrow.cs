using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The helping arrow shows a arrow above where you should go.
/// </summary>
public class HelpingArrow : MonoBehaviour {
    
    /// <summary>
    /// Animation trigger for showing the arrow.
    /// </summary>
    private const string SHOW_ARROW_ANIM = "ShowArrow";

    /// <summary>
    /// Which layers this helping arrow should be visible for.
    /// </summary>
    public LayerMask _showFor;

    /// <summary>
    /// Effect for showing the arrow.
    /// </summary>
    public ParticleSystem _arrowEffect;

    /// <summary>
    /// Light for showing the arrow.
    /// </summary>
    public Light _arrowLight;

    /// <summary>
    /// The animator controlling the arrow.
    /// </summary>
    public Animator _animator;

    /// <summary>
    /// The arrow gameobject.
    /// </summary>
    public Transform _arrow;

    /// <summary>
    /// Stores all arrow positions.
    /// </summary>
    public List<Vector3> _arrowPositions;

    /// <summary>
    /// Stores colliders that are within trigger range.
    /// </summary>
    private List<Collider> _collidersInRange;

    /// <summary>
    /// If animation is already running this is true.
    /// </summary>
    private bool _isShowing = false;

    /// <summary>
    /// Points to the current arrow position.
    /// </summary>
    public int CurrentArrowPosition {
        get;
        private set;
    }

    /// <summary>
    /// Shows the arrow while colliders are in range. Hides if no collider is left.
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowHideArrow() {
        // Only one cycle at the time please.
        if (_isShowing) {
            yield break;
        }
        _isShowing = true;

        while (_isShowing) {
            // Remove any null objects.
            _collidersInRange.RemoveAll(col => col == null);
            _collidersInRange.RemoveAll(col => !col.bounds.Intersects(collider.bounds));

            if (_collidersInRange.Count > 0) {
                if (!_animator.GetBool(SHOW_ARROW_ANIM)) {
                    _arrowEffect.Play(true);
                    _arrowLight.enabled = true;
                    _animator.SetBool(SHOW_ARROW_ANIM, true);
                }
            }
            else {
                // Arrow is active but no colliders present. Stop.
                _arrowEffect.Stop(true);
                _arrowLight.enabled = false;
                _animator.SetBool(SHOW_ARROW_ANIM, false);
                _isShowing = false;
                continue;
            }

            yield return new WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// Sets the arrow position to any arrow position defined in the arrowPositions list.
    /// </summary>
    public void SetArrowPosition(int position) {
        if (position > (_arrowPositions.Count - 1)) {
            Debug.LogError(string.Format("Arrow position {0} is not set!", position.ToString()));
            return;
        }

        CurrentArrowPosition = position;
        _arrow.localRotation = Quaternion.Euler(_arrowPositions[position]);
    }

    protected void Awake() {
        _collidersInRange = new List<Collider>();
    }

    protected void OnEnable() {
        SetArrowPosition(0);
    }

    protected void OnTriggerEnter(Collider other) {
        // That specific layers activates the arrow.
        int layerMask = 1 << other.gameObject.layer;
        if ((int)_showFor == -1 || (layerMask & _showFor) != 0) {
            // Dont add if already present.
            if (_collidersInRange.Find(col => col == other) != null) {
                return;
            }
            _collidersInRange.Add(other);

            if (!_isShowing) {
                StartCoroutine(ShowHideArrow());
            }
        }
    }

    protected void OnTriggerExit(Collider other) {
        _collidersInRange.Remove(other);
    }

}
