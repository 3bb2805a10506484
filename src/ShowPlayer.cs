using UnityEngine;

/// <summary>
/// Used to enable/disable all the meshes of the player.
/// </summary>
public class ShowPlayer : MonoBehaviour
{
    public void Show(bool show)
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        Light[] lights = GetComponentsInChildren<Light>();

        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = show;
        }

        foreach (Light light in lights)
        {
            light.enabled = show;
        }
    }
}
