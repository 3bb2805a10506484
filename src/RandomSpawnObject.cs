/*
 * Picks one prefab by weight when a non-trigger collider on the Player layer enters this trigger,
 * spawns it as a child here, then disables the trigger so it fires once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RandomSpawnObject : MonoBehaviour {
    [Serializable]
    public class Spawn
    {
        public GameObject spawnObject;

        [Range(0, 100)]
        public float weight;
    }

    private Transform _trans;
    private GameObject _instatiatedObject;

    public List<Spawn> _spawn = new List<Spawn>();

    private void SpawnRandom(){
        float summaryValue = 0;

        foreach (Spawn spawn in _spawn)
        {
            summaryValue += spawn.weight;
        }

        //Generates random float value
        float randomValue = UnityEngine.Random.Range(0, summaryValue);
        // Running total of weights: with weights 10 and 30 the roll lies between 0 and 40, so
        // rolls below 10 pick the first entry and the rest pick the second.
        float itemValueHolder = 0;

        for (int i = 0; i < _spawn.Count; i++)
        {
            itemValueHolder += _spawn[i].weight;

            if (randomValue < itemValueHolder)
            {
                _instatiatedObject = Instantiate(_spawn[i].spawnObject, _trans.position, _trans.localRotation) as GameObject;

                // Set parent
                _instatiatedObject.transform.parent = transform;

                break;
            }
        }
    }

    protected void Awake() {
        // Stores access to transform component by calling transform once
        _trans = transform;
    }

    /// <summary>
    /// Called when overlapped by another objects collider
    /// </summary>
    protected void OnTriggerEnter(Collider other) {
        // Other triggers are ignored so only solid colliders count.
        if (other.isTrigger)
            return;

        if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            SpawnRandom();
            collider.enabled = false;
        }
    }
}
