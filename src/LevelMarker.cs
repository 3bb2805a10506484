/*
 * Scene marker that reports its Step number, its first and last flags, and its distance to the
 * player, caching both transforms in Awake.
 */
using UnityEngine;

public class LevelMarker : MonoBehaviour {
    public int _step;
    public bool _isFirst;
    public bool _isLast;

    private Transform _trans;
    private Transform _playerTrans;

	public Transform CachedTransform{
        get { return _trans; }
	}

    public int Step {
        get { return _step; }
        private set { _step = value; }
    }

    /// <summary>
    /// Recomputed on every read, using the player transform taken from GameManager in Awake.
    /// </summary>
    public float PlayerDistance{
        get { return Vector3.Distance(_playerTrans.position, _trans.position); }
    }

    public bool IsFirst {
        get { return _isFirst; }
        private set { _isFirst = value; }
    }

    public bool IsLast {
        get { return _isLast; }
        private set { _isLast = value; }
    }

    protected void Awake() {
        _trans = transform;
        _playerTrans = GameManager.Instance.Player.transform;
    }
}
