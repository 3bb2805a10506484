/*
 * Tints a world's sprite in full colour when the world is unlocked and grey otherwise, checking
 * again on every enable. A None world logs an error and leaves the colour unchanged.
 */
using UnityEngine;

public class WorldShow : MonoBehaviour
{
    public LevelSequence.Worlds _world;

    public Color _enabledColor = new Color(1f, 1f, 1f, 1f);
    public Color _disabledColor = new Color(0.43f, 0.43f, 0.43f, 1f);

    private UISprite _worldSprite;

    protected void Awake()
    {
        _worldSprite = GetComponent<UISprite>();
    }

    protected void OnEnable()
    {
        if (_world == LevelSequence.Worlds.None)
        {
            Debug.LogError(string.Format("World cannot be set to none in gameObject {0}", gameObject.name));
            return;
        }

        if(DataManager.Instance.Worlds.IsWorldUnlocked(_world))
        {
            _worldSprite.color = _enabledColor;
        }
        else
        {
            _worldSprite.color = _disabledColor;
        }
    }
}
