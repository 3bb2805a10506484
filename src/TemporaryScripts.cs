/*
 * Small standalone MonoBehaviours that share no state with each other: most act once when enabled
 * or started, one draws an immediate-mode debug menu on every OnGUI pass, and the others only log
 * clicks or dialog answers.
 */
using UnityEngine;

public class CameraReRenderer : MonoBehaviour 
{
	protected void OnEnable()
	{
		// Renders a single frame each time the component is enabled, not every frame, so
		// re-enabling it is what triggers another render.
		this.camera.Render();
	}
}

public class ParticleFrontRenderer : MonoBehaviour 
{
	protected void OnEnable()
	{
		this.particleSystem.renderer.sortingLayerName = "UIFrontRender";
	}
}

public class DebugScene : MonoBehaviour
{
	/// <summary>
	/// Kept between OnGUI calls, so the last status message stays on screen until another button
	/// replaces it.
	/// </summary>
	private string notif = string.Empty;
	
	protected void OnGUI()
	{
		GUILayout.BeginArea(new Rect(50,50, Screen.width - 100, Screen.height - 100), "Bungee Mummy Debug Screen");
		GUILayout.Space(20);
		GUILayout.Label(string.Format("Local file saved in {0}", Application.persistentDataPath));
		GUILayout.Space(20);
		if(GUILayout.Button("Alex's Playground", GUILayout.Height(50)))
		{
			Application.LoadLevel("AlexsPlayground");
			notif = "Loading...";
		}
		GUILayout.Space(10);
		
		if(GUILayout.Button("Robin's Playground", GUILayout.Height(50)))
		{
			Application.LoadLevel("RobinsPlayground");
			notif = "Loading...";
		}
		GUILayout.Space(10);
		
		if(GUILayout.Button("Loader", GUILayout.Height(50)))
		{
			Application.LoadLevel("Loader");
			notif = "Loading...";
		}
		GUILayout.Space(10);

		if (GUILayout.Button("Unlock All Level", GUILayout.Height(50)))
		{
			// Only sets a static flag on GameManager; nothing in this method unlocks levels
			// itself.
			GameManager._unlockLevels = true;
			notif = "Unlocked all Levels!";
		}
		GUILayout.Space(10);

		if(GUILayout.Button("Give Scarabs", GUILayout.Height(50)))
		{
			GameManager._giveScarabs = true;
			notif = "+10k Scarabs!";
		}
		GUILayout.Space(10);

		if(GUILayout.Button("Sam's Playground", GUILayout.Height(50)))
		{
			Application.LoadLevel("SamsPlayground");
			notif = "Loading...";
		}
		GUILayout.Space(20);
		GUILayout.Label(notif, GUILayout.Height(50));
		GUILayout.EndArea();
	}
}

public class NGUITest : MonoBehaviour
{	
	protected void OnClick()
	{
		Debug.Log("Clicked");
	}
	
	protected void Start()
	{
		// OnOk and OnCancel are passed as the dialog's two callbacks and only log.
		GameManager.Instance.UIContoller.ShowDialog("Hello", "Hello1", "Yes", "No", false, OnOk, OnCancel);
	}
	
	private void OnOk()
	{
		Debug.Log("Ok pressed");
	}
	
	private void OnCancel()
	{
		Debug.Log("Cancel pressed");
	}
}

public class OnClickTest : MonoBehaviour
{
	protected void OnClick()
	{
		Debug.Log("Clicked");
	}
}
