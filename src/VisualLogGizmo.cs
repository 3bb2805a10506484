/*
 * Logs a warning or an error to the console and draws a matching icon at a world position. Unity
 * only draws Gizmos calls inside gizmo callbacks.
 */
using UnityEngine;

public class VisualLogGizmo
{
	private const string WARNING_EXCLAMATION = "WarningExclamation.png";
	private const string ERROR_EXCLAMATION = "ErrorExclamation.png";
	
	public static void LogGizmoWarning(Vector3 position, string log)
	{
		Debug.LogWarning(log);
		Gizmos.DrawIcon(position, WARNING_EXCLAMATION, true);
	}
	
	public static void LogGizmoError(Vector3 position, string log)
	{
		Debug.LogError(log);
		Gizmos.DrawIcon(position, ERROR_EXCLAMATION, true);
	}
}
