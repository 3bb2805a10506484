/*
 * Treats a UISlider as a boolean switch and shows one of two labels to match. Value maps the
 * slider to true or false and back, and CheckOnOff swaps the visible label.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class UIOnOff : MonoBehaviour 
{
    public UILabel _on, _off;

    private UISlider _toggleSlider;

    public bool Value
    {
        get
        {
            EnableToggleSlider();
            // Convert.ToBoolean returns true for any slider value other than 0, so a part-way
            // value still reads as on.
            return System.Convert.ToBoolean(_toggleSlider.value);
        }

        set
        {
            EnableToggleSlider();
            // Writes 1 for true and 0 for false.
            _toggleSlider.value = System.Convert.ToSingle(value);

        }
    }

    public void CheckOnOff()
    {
        EnableToggleSlider();
        if(System.Convert.ToBoolean(_toggleSlider.value))
        {
            SetOn();
        }
        else
        {
            SetOff();
        }
    }

    /// <summary>
    /// Fetches the slider lazily so that Value and CheckOnOff also work when they are called before
    /// this component's Awake has run.
    /// </summary>
    private void EnableToggleSlider()
    {
        if(_toggleSlider == null)
        {
            _toggleSlider = transform.GetComponent<UISlider>();
        }
    }

    public void SetOn()
    {
        _on.gameObject.SetActive(true);
        _off.gameObject.SetActive(false);
    }

    public void SetOff()
    {
        _on.gameObject.SetActive(false);
        _off.gameObject.SetActive(true);
    }

    protected void Awake()
    {
        _toggleSlider = transform.GetComponent<UISlider>();
    }
    
    protected void OnEnable()
    {
        if(_on == null || _off == null)
        {
            Debug.LogError(string.Format("UILabel on or off cannot be set to null in GameObject: {0}.", gameObject.name));
        }
    }
}
