/*
 * Opens the settings screen through GameManager's UI controller when clicked.
 */
using UnityEngine;

public class SettingsButton : MonoBehaviour 
{
    protected void OnClick()
    {
        GameManager.Instance.UIContoller.ShowSettings();
    }
}
