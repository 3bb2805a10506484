using UnityEngine;

[ExecuteInEditMode]
public class LevelAmbient : MonoBehaviour {
    /// <summary>
    /// Initial Physics Gravity Settings
    /// </summary>
    public Vector3 _gravityEffect = new Vector3(0.0f, -22.0f, 0.0f);

    /// <summary>
    /// Initial Render Settings ambient color
    /// </summary>
    public Color _sceneAmbientColor = Color.black;

    /// <summary>
    /// Initial render settings fog setting
    /// </summary>
    public bool _hasFog = false;

    /// <summary>
    /// Initial Render Settings fog color
    /// </summary>
    public Color _fogColor = Color.black;

    /// <summary>
    /// Initial render settings fog density
    /// </summary>
    public float _fogDensity = 0.02f;

    /// <summary>
    /// Initial render settings fog start distance
    /// </summary>
    public float _fogStart = 0.0f;

    /// <summary>
    /// Initial render settings fog end distance
    /// </summary>
    public float _fogEnd = 300.0f;

    protected void OnEnable()
    {
        SetSettings();
    }

    public void SetSettings()
    {
        // Set physics gravity
        Physics.gravity = _gravityEffect;

        // Set render settings
        RenderSettings.ambientLight = _sceneAmbientColor;
        RenderSettings.fog = _hasFog; // Enable or not fog
        RenderSettings.fogColor = _fogColor; // Fog color
        RenderSettings.fogDensity = _fogDensity; // Fog density
        RenderSettings.fogStartDistance = _fogStart; // Fog start distance
        RenderSettings.fogEndDistance = _fogEnd; // Fog end distance
    }
}
