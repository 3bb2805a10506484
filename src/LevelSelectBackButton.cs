/*
 * Plays a click sound and hides its parent object when clicked. Awake only logs a missing sound
 * and does not stop the click.
 */
using UnityEngine;

public class LevelSelectBackButton : MonoBehaviour
{
    public SoundEffectManager _buttonClickSound;
    
    protected void Awake()
    {
        if (_buttonClickSound == null)
        {
            Debug.LogError(string.Format("Button Click sound cannot be null in gameObject {0}", gameObject.name));
        }
    }

    protected void OnClick()
    {
        _buttonClickSound.Play();
        transform.parent.gameObject.SetActive(false);
    }
}
