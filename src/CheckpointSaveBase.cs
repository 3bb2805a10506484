/*
 * Base for objects that snapshot their state whenever any checkpoint activates and restore it when
 * the player respawns at one; subclasses supply the three store and load hooks.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class CheckpointSaveBase : MonoBehaviour
{
    private List<Checkpoint> _checkPoints;

    protected abstract void StorePropertiesOnAwake();

    protected abstract void StorePropertiesOnActivate();

    protected abstract void LoadProperties();

    /// <summary>
    /// Awake runs before OnEnable, so the list exists before the events are subscribed; with no
    /// checkpoints the component disables itself and stores nothing.
    /// </summary>
    protected void Awake()
    {
        _checkPoints = new List<Checkpoint>(FindObjectsOfType<Checkpoint>());
        if (_checkPoints.Count == 0)
        {
            enabled = false;
            return;
        }

        StorePropertiesOnAwake();
    }

    protected void OnEnable()
    {
        foreach (Checkpoint checkpoint in _checkPoints)
        {
            checkpoint.OnActivated += OnCheckpointActivated;
            checkpoint.OnPlayerRespawn += OnPlayerCheckpointRespaw;
        }
    }

    protected void OnDisable()
    {
        foreach (Checkpoint checkpoint in _checkPoints)
        {
            checkpoint.OnActivated -= OnCheckpointActivated;
            checkpoint.OnPlayerRespawn -= OnPlayerCheckpointRespaw;
        }
    }

    /// <summary>
    /// Every activation overwrites the previous snapshot, whichever checkpoint fired.
    /// </summary>
    private void OnCheckpointActivated(Checkpoint checkpoint)
    {
        StorePropertiesOnActivate();
    }

    private void OnPlayerCheckpointRespaw(Checkpoint checkpoint)
    {
        LoadProperties();
    }
}
