/*
 * Restores a rigidbody on respawn to the position, drag and kinematic flag it had at the latest
 * checkpoint activation.
 */
using UnityEngine;

public class MovingObjectCheckpointSave : CheckpointSaveBase
{
    private Rigidbody _rigidBody;

    private Vector3 _originalPosition;
    private Quaternion _originalRotation;
    
    private float _originalDrag;
    private bool _originalKinematic;
    
    protected override void StorePropertiesOnAwake()
    {
        _rigidBody = rigidbody;
        // Rotation is captured only here, so respawns return to the starting rotation while the
        // position comes from the last activation.
        _originalRotation = _rigidBody.rotation;
    }

    protected override void StorePropertiesOnActivate()
    {
        _originalPosition = _rigidBody.position;
        _originalDrag = _rigidBody.drag;
        _originalKinematic = _rigidBody.isKinematic;
    }

    protected override void LoadProperties()
    {
        _rigidBody.position = _originalPosition;
        _rigidBody.rotation = _originalRotation;
        _rigidBody.drag = _originalDrag;
        _rigidBody.isKinematic = _originalKinematic;
    }
}
