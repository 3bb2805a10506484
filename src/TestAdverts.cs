using UnityEngine;

/// <summary>
/// Test adverts.
/// </summary>
public class TestAdverts : MonoBehaviour 
{
		#region Unity Functions

		protected void OnGUI()
		{
				GUILayout.BeginArea(new Rect(Screen.width / 2, Screen.height / 4, Screen.width / 2, Screen.height - Screen.height / 4));

				if (GUILayout.Button("Show Advert to gain scarabs"))
				{
					AdvertManager.Instance.AdColony.ShowAdvert(OnAdvertFinished);
				}

				if (GUILayout.Button("Show Advert"))
				{
					AdvertManager.Instance.AdColony.ShowAdvert(null);
				}

				GUILayout.Space(10);
				GUILayout.EndArea();
		}

		#endregion

		#region Private Callbacks

		/// <summary>
		/// Raises the advert finished event.
		/// </summary>
		/// <param name="adShown">If set to <c>true</c> ad shown.</param>
		private void OnAdvertFinished(bool adShown)
		{
			Debug.Log("Show Advert finished now you can recieve scarabs");
		}

		#endregion
}
