/*
 * Draws a test panel on every OnGUI pass with buttons for sign-in, sign-in status, showing or
 * logging achievement metadata from Play Game Services and from the game's own achievement list,
 * deleting cloud data for a slot, and adding scarabs. The text field's content is kept in a field
 * between frames and is read only by the delete button, which parses it as the slot number.
 */
using UnityEngine;

/// <summary>
/// Test achievements manager.
/// </summary>
public class TestAchievementsManager : MonoBehaviour
{
	#region Private Fields

	private string _achievementTextBox = string.Empty;

	#endregion
	
	#region Unity Functions
	
	protected void OnEnable()
	{
	}
	
	protected void OnGUI()
	{
		// Integer division sets the area size, so an 800x600 screen gives a 400 by 450 area at the
		// top-left corner.
		GUILayout.BeginArea(new Rect(0, 0, Screen.width / 2, Screen.height - Screen.height / 4));
		GUILayout.Space(10);
		GUILayout.Label("Achievements");

		// TextField returns the edited text each frame, so it must be assigned back or typed input
		// would be lost.
		_achievementTextBox = GUILayout.TextField(_achievementTextBox, GUILayout.Height(40));

		if (GUILayout.Button("Sign In", GUILayout.Height(40)))
		{
			SignInManager.Instance.SignIn(null, null);
		}

		if (GUILayout.Button("Sign Out", GUILayout.Height(40)))
		{

		}

		if (GUILayout.Button("Is Signed in?", GUILayout.Height(40)))
		{
			Debug.Log("Is Signed in to Parse? " + SignInManager.Instance.ParseSignIn.IsSignedIn);
			Debug.Log("Is Signed in to Google? " + SignInManager.Instance.GoogleGameService.IsSignedIn);
		}

		if (GUILayout.Button("Show Achievments", GUILayout.Height(40)))
		{
			PlayGameServices.showAchievements();
		}

		if (GUILayout.Button("Metadata", GUILayout.Height(40)))
		{
			foreach (GPGAchievementMetadata metadata in PlayGameServices.getAllAchievementMetadata())
			{
				Debug.Log("Name: " + metadata.name + " Achievement Description: " + metadata.achievementDescription);
				Debug.Log("Completed Steps: " + metadata.completedSteps + " Number of Steps: " + metadata.numberOfSteps);
				Debug.Log("State: " + metadata.state + " Type: " + metadata.type);
				Debug.Log("******************");
			}
		}

		if (GUILayout.Button("Structured Metadata", GUILayout.Height(40)))
		{
			foreach (AchievementsManager.AchievementData data in DataManager.Instance.Achievements.AchievementsDataList)
			{
				Debug.Log("Name: " + data.Name);
				Debug.Log("Achievement ID: " + data.AchievementID + " Achievement Des: " + data.Description);
				Debug.Log("Completed Steps: " + data.CompletedSteps + " Number of Steps: " + data.NumberOfSteps);
				Debug.Log("State: " + data.State.ToString() + " Type: " + data.Type.ToString());
				Debug.Log("******************");
			}
		}

		int slot;
		// The button is checked first, so parsing only happens on the click frame; input such as
		// "abc" fails TryParse and nothing is deleted.
		if (GUILayout.Button("Delete Data from Slot: (input slot number in Textfield Above)", GUILayout.Height(40)) && int.TryParse(_achievementTextBox, out slot))
		{
			PlayGameServices.deleteCloudDataForKey(slot, true);
		}

		if (GUILayout.Button("Add Money", GUILayout.Height(40)))
		{
			// Passes 10000 as the Scarab amount to SetItemGained.
			DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, 10000);
		}
		GUILayout.EndArea();		
	}

	private void OnDone(AchievementsManager.Achievement achievement, AchievementsManager.AchievementState state)
	{
		Debug.Log("Achievement: " + achievement + " State: " + state);
	}
	#endregion
}
