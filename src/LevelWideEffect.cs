/*
 * Starts the serialized particle effect when enabled, then each frame places it at the camera's x
 * and y and the player's depth, so it stays around the view.
 */
using UnityEngine;

public class LevelWideEffect : MonoBehaviour
{
    #region Serialize Fields

    public ParticleSystem _sceneEffect;

    #endregion //Serialize Fields

    #region Internal Fields

    private Transform _cameraTrans;
    private Transform _sceneEffectTrans;
    private Transform _playerTrans;

    #endregion //Internal Fields

    public void SetEffect(ParticleSystem sceneEffect)
    {
        // Caches the transform of the serialized _sceneEffect and plays it along with its child
        // systems.
        _sceneEffectTrans = _sceneEffect.transform;
        _sceneEffect.Play(true); //withChildren: true
    }

    #region Unity API

    protected void Awake()
    {
        _cameraTrans = GameManager.Instance.MainGameCamera.transform;
        _playerTrans = GameManager.Instance.Player.transform;
    }

    protected void OnEnable()
    {
        if (_sceneEffect == null)
        {
            Debug.LogWarning("Scene effect is missing. Are you sure you don't want the pretty particles all over your scene?");
            return;
        }

        SetEffect(_sceneEffect);
    }

    protected void Update()
    {
        // Stays null when no effect was assigned, which turns Update into a no-op.
        if (_sceneEffectTrans == null)
        {
            return;
        }

        _sceneEffectTrans.position = new Vector3(_cameraTrans.position.x, _cameraTrans.position.y, _playerTrans.position.z);
    }

    #endregion //Unity API
}
