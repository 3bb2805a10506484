/*
 * Posts to the player's Facebook feed and opens the friend selector for app invites, through the
 * Facebook SDK. The player must be signed in to Facebook first (SignInManager.Facebook). The
 * callbacks run only when Facebook reports success.
 */
using System;
using UnityEngine;

public class FacebookHandler
{
	private const string INVITE_TITLE = "Bungee Mummy";
	private const string INVITE_MESSAGE = "Come and swing with me in Bungee Mummy!";

	/// <summary>
	/// The answer of an app request: the request id and the friends invited.
	/// </summary>
	private class AppRequestResult
	{
		public string request;
		public string[] to;
	}

	#region Public Methods
	/// <summary>
	/// Posts a link to the feed of "to" (the player's own when empty); onDone runs once it is posted.
	/// </summary>
	public void WallFeed(string to, string name, string link, string description, string picture, Action onDone)
	{
		FB.Feed(to ?? string.Empty, link, name, string.Empty, description, picture ?? string.Empty, result =>
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError(string.Format("Facebook feed failed: {0}", result.Error));
				return;
			}

			if (onDone != null)
				onDone();
		});
	}

	/// <summary>
	/// Lets the player pick friends to invite; onDone receives how many were invited.
	/// </summary>
	public void AppRequestAsFriendSelector(Action<int> onDone = null)
	{
		FB.AppRequest(INVITE_MESSAGE, null, null, null, null, string.Empty, INVITE_TITLE, result =>
		{
			if (!string.IsNullOrEmpty(result.Error))
			{
				Debug.LogError(string.Format("Facebook app request failed: {0}", result.Error));
				return;
			}

			AppRequestResult request = string.IsNullOrEmpty(result.Text) ? null : new JsonFx.Json.JsonReader(result.Text).Deserialize<AppRequestResult>();
			int invited = request == null || request.to == null ? 0 : request.to.Length;

			if (onDone != null)
				onDone(invited);
		});
	}
	#endregion
}
