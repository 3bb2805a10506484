/*
 * Writes a fixed version string into this object's UILabel on every enable.
 */
using UnityEngine;

public class VersionNumber : MonoBehaviour
{
    private UILabel _versionLabel;

    protected void Awake()
    {
        _versionLabel = GetComponent<UILabel>();
    }

    protected void OnEnable()
    {
        _versionLabel.text = "1.16";
    }
}
