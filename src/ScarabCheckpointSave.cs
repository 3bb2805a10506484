using UnityEngine;

public class ScarabCheckpointSave : CheckpointSaveBase { 
    private Scarab _scarab;
    private Transform _trans;

    /// <summary>
    /// Whether scarab was collected
    /// </summary>
    private bool _wasCollected;
    private Vector3 _originalPosition;

    /// <summary>
    /// Called by the checkpoint save abstract class when the script runs first
    /// </summary>
    protected override void StorePropertiesOnAwake()
    {
        _trans = transform;
        _scarab = GetComponent<Scarab>();
    }

    /// <summary>
    /// Called by the chechpoint save abstract class when the script is enabled
    /// </summary>
    protected override void StorePropertiesOnActivate()
    {
        // Destroy if the player has already collected the scarab
        if (_scarab.IsCollected)
        {
            Destroy(gameObject);
        }

        _wasCollected = _scarab.IsCollected;
        _originalPosition = _trans.position;
    }

    /// <summary>
    /// Called by the checkpoint save script when the player respawns at a checkpoint
    /// </summary>
    protected override void LoadProperties()
    {
        if (!_wasCollected && _scarab.IsCollected)
        {
            _trans.position = _originalPosition;
            _scarab.Respawn();
            GameManager.Instance.LevelProperties.ScarabCollected(-1);
        }
    }
}
