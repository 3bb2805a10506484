// Stand-in for the Facebook SDK (FB, FBResult, the Facebook namespace's delegates): plain sign-in service;
// Init completes, Login succeeds, Feed and AppRequest report success. Callbacks run synchronously.
using System.Collections.Generic;
using Facebook;
using Newtonsoft.Json;

namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate(FBResult result);
}

public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		IsInitialized = true;
		if (onInitComplete != null) onInitComplete();
	}

	/// <summary>
	/// Ignores scope and succeeds at once, calling back synchronously with an empty JSON object;
	/// the real SDK shows a login dialog and answers later.
	/// </summary>
	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		IsLoggedIn = true;
		if (callback != null) callback(new FBResult("{}"));
	}

	public static void Logout()
	{
		IsLoggedIn = false;
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
		string picture = "", FacebookDelegate callback = null)
	{
		// No dialog: reports a fixed post id at once.
		if (callback != null) callback(new FBResult("{\"id\":\"1_1\"}"));
	}

	/// <summary>Reports the request sent to the given recipients, or to two default friends.</summary>
	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		List<string> recipients = new List<string>(to != null && to.Length > 0 ? to : new[] { "1", "2" });
		if (maxRecipients.HasValue && recipients.Count > maxRecipients.Value)
			recipients.RemoveRange(maxRecipients.Value, recipients.Count - maxRecipients.Value);
		if (callback != null) callback(new FBResult(JsonConvert.SerializeObject(new { request = "1", to = recipients })));
	}
}
