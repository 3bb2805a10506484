using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActivationRelation : MonoBehaviour {

    /// <summary>
    /// Used to decide which type of actions that are required to activate reactions.
    /// </summary>
    public enum ActionRequirements {

        /// <summary>
        /// All actions need to be completed before reactions are activated.
        /// </summary>
        RequiresAll,

        /// <summary>
        /// Only one action needs to be completed before activating reactions.
        /// </summary>
        RequiresOne,

        /// <summary>
        /// Minimum actions need to be completed before activating reactions.
        /// </summary>
        RequiresNumber
    }

    /// <summary>
    /// The minimum amount of time for delayed activation to spread out.
    /// </summary>
    private const float MINIMUM_ACTIVATION_DELAY = 0.01f;

    /// <summary>
    /// Type of actions to look for to activate reactions.
    /// </summary>
    public ActionRequirements _requirements;

    /// <summary>
    /// The objects that needs to activate before the reactions.
    /// </summary>
    public List<ActivatableObject> _actions = new List<ActivatableObject>();

    /// <summary>
    /// The objects to activate when the actions are completed.
    /// </summary>
    public List<ActivatableObject> _reactions = new List<ActivatableObject>();

    /// <summary>
    /// Reactions that will not be shown.
    /// </summary>
    public List<ActivatableObject> _skipShow = new List<ActivatableObject>();

    /// <summary>
    /// How much delay between each activation. Can be used to space the activations
    /// out in time. Set to 0 for a "in the same frame" activation.
    /// </summary>
    public float _activationDelay = 0.1f;

    /// <summary>
    /// Set to true to show reactions.
    /// </summary>
    public bool _activationShow = true;

    /// <summary>
    /// Set to true to only show the reaction once.
    /// </summary>
    public bool _activationShowOnce = true;

    /// <summary>
    /// How long to show the object.
    /// </summary>
    public float _activationShowDelay = 1f;

    public bool _reactionInvert = false;

    /// <summary>
    /// Ammount of actions that should be complete before reaction can be fired.
    /// </summary>
    public int _requiresNumberAmount = 0;

    /// <summary>
    /// Is reaction already complete.
    /// </summary>
    private bool _isActivationComplete = false;

    /// <summary>
    /// Freeze trackers while activating reactions.
    /// </summary>
    private bool _isActivating = false;

    // Shortcuts
    private CameraController _camera;
    private Transform _playerTrans;

    /// <summary>
    /// Checks if reactions are still being showed.
    /// </summary>
    private bool _isShowing = false;

    /// <summary>
    /// Used to check if this has already been showed.
    /// </summary>
    private bool _alreadyShown = false;

    /// <summary>
    /// Tracks completed actions and reaction when activated if ActionRequirements is set to RequiresAll.
    /// </summary>
    private IEnumerator ActionTrackerAll() {
        while (enabled) {
            // Make sure we dont binge on spawning new reactions.
            if (_isActivating) {
                yield return new WaitForSeconds(0.5f);
                continue;
            }

            // Check if all actions are activated.
            if (_actions.FindAll(actionObj => actionObj.IsActivated).Count == _actions.Count) {
                // Actions completed.
                if (!_isActivationComplete) {
                    // Activate reactions.
                    if (_reactionInvert) {
                        StartCoroutine(DeactivateAllReactions(_activationShow));
                    }
                    else {
                        StartCoroutine(ActivateAllReactions(_activationShow));
                    }
                    _isActivationComplete = true;
                }
            }
            else {
                // Actions not completed.
                if (_isActivationComplete) {
                    // Deactivate reactions.
                    if (_reactionInvert) {
                        StartCoroutine(ActivateAllReactions(false));
                    }
                    else {
                        StartCoroutine(DeactivateAllReactions(false));
                    }
                    _isActivationComplete = false;
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Tracks completed actions and reaction when activated if ActionRequirements is set to RequiresOne.
    /// </summary>
    private IEnumerator ActionTrackerOne() {
        while (enabled) {
            // Make sure we dont binge on spawning new effects.
            if (_isActivating) {
                yield return new WaitForSeconds(0.5f);
                continue;
            }

            if (_actions.Find(actionObj => actionObj.IsActivated) != null) {
                // Actions complete.
                if (!_isActivationComplete) {
                    // Activate reactions.
                    if (_reactionInvert) {
                        StartCoroutine(DeactivateAllReactions(_activationShow));
                    }
                    else {
                        StartCoroutine(ActivateAllReactions(_activationShow));
                    }
                    _isActivationComplete = true;
                }
            }
            else {
                // Actions not complete.
                if (_isActivationComplete) {
                    // Deactivate reactions.
                    if (_reactionInvert) {
                        StartCoroutine(ActivateAllReactions(false));
                    }
                    else {
                        StartCoroutine(DeactivateAllReactions(false));
                    }
                    _isActivationComplete = false;
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    private IEnumerator ActionTrackerNumber() {
        while (enabled) {
            // Make sure we dont binge on spawning new effects.
            if (_isActivating) {
                yield return new WaitForSeconds(0.5f);
                continue;
            }

            int count = _actions.FindAll(actionObj => actionObj.IsActivated).Count;
            if (count >= _requiresNumberAmount) {
                // Actions complete.
                if (!_isActivationComplete) {
                    // Activate reactions.
                    if (_reactionInvert) {
                        StartCoroutine(DeactivateAllReactions(_activationShow));
                    }
                    else {
                        StartCoroutine(ActivateAllReactions(_activationShow));
                    }
                    _isActivationComplete = true;
                }
            }
            else {
                // Actions not complete.
                if (_isActivationComplete) {
                    // Deactivate reactions.
                    if (_reactionInvert) {
                        StartCoroutine(ActivateAllReactions(false));
                    }
                    else {
                        StartCoroutine(DeactivateAllReactions(false));
                    }
                    _isActivationComplete = false;
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    private IEnumerator ActivateAllReactions(bool showActivations) {
        _isActivating = true;

        if (showActivations) {
            StartCoroutine(ShowActivations());
        }

        yield return new WaitForSeconds(_activationDelay);

        foreach (ActivatableObject reactionObj in _reactions) {
            reactionObj.Activate();
            yield return new WaitForSeconds(_activationDelay);
        }

        _isActivating = false;
    }

    private IEnumerator DeactivateAllReactions(bool showActivations) {
        _isActivating = true;

        if (showActivations) {
            StartCoroutine(ShowActivations());
        }

        yield return new WaitForSeconds(_activationDelay);

        foreach (ActivatableObject reactionObj in _reactions) {
            reactionObj.Deactivate();
            yield return new WaitForSeconds(_activationDelay);
        }

        _isActivating = false;
    }

    /// <summary>
    /// Shows all activations on a timeline.
    /// </summary>
    private IEnumerator ShowActivations() {
        float lerpTolerance = 0.5f;

        if (_isShowing) {
            yield break;
        }

        if (_activationShowOnce && _alreadyShown) {
            yield break;
        }

        _isShowing = true;
        _alreadyShown = true;
        foreach (ActivatableObject reactionObj in _reactions) {
            // Skip any activations that are in the skip list.
            if (ShowReaction(reactionObj)) {
                // Point camera to current reaction.
                _camera.SetCameraTarget(reactionObj.transform);

                // Wait for camera to complete.
                while (_camera.DistanceToTarget > (_camera.MaxDistance + lerpTolerance)) {
                    yield return new WaitForEndOfFrame();
                }

                // Wait before switching camera.
                yield return new WaitForSeconds(_activationShowDelay);
            }
        }

        _isShowing = false;

        // Set camera target back to player.
        _camera.SetCameraTarget(_playerTrans);
    }

    /// <summary>
    /// Checks if an object should be shown.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private bool ShowReaction(ActivatableObject obj) {
        return _skipShow.Find(ao => ao == obj) == null;
    }

    protected void Awake() {
        // Get camera and player transform shortcuts.
        _camera = GameManager.Instance.MainGameCamera.GetComponent<CameraController>();
        _playerTrans = GameManager.Instance.Player.transform;

        // Clean the lists. There might be missing references.
        _actions.RemoveAll(ao => ao == null);
        _reactions.RemoveAll(ao => ao == null);
        _skipShow.RemoveAll(ao => ao == null);
    }

    protected void OnEnable() {
        if (_actions == null || _actions.Count == 0) {
            Debug.LogWarning(string.Format("No Actions defined for ActivationRelation {0}. Nothing will ever happen. Disabling!", gameObject.name));
            gameObject.SetActive(false);
        }

        if (_reactions == null || _reactions.Count == 0) {
            Debug.LogWarning(string.Format("No Reactions defined for ActivationRelation {0}. Nothing will ever happen. Disabling!", gameObject.name));
            gameObject.SetActive(false);
        }

        if (_requirements == ActionRequirements.RequiresNumber && _requiresNumberAmount <= 0) {
            Debug.LogWarning(string.Format("Requirements for ActivitionRelation {0} is set to ActionRequirements.RequiresNumber, but Requires Number Amount is smaller or equal to 0. Disabling!", gameObject.name));
            gameObject.SetActive(false);
        }

        // If delay is 0, set it to the minimum delay to fix unwanted delay times.
        if (_activationDelay == 0) {
            _activationDelay = MINIMUM_ACTIVATION_DELAY;
        }

        // Decide which type of relation tracker to use to enable reactions.
        switch (_requirements) {
            case ActionRequirements.RequiresAll: {
                    StartCoroutine(ActionTrackerAll());
                    break;
                }
            case ActionRequirements.RequiresOne: {
                    StartCoroutine(ActionTrackerOne());
                    break;
                }
            case ActionRequirements.RequiresNumber: {
                    StartCoroutine(ActionTrackerNumber());
                    break;
                }
            default: {
                    Debug.LogError(string.Format("ActivitionRelation {0} has an invalid Requirement specified!", gameObject.name));
                    gameObject.SetActive(false);
                    break;
                }
        }
    }
}
