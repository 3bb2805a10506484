/*
 * Small Parse helpers shared by the account, leaderboard and scarab ledger code: access lists for
 * new objects, the player's email, and `OnMainThread`, which hands a finished Parse task back to the
 * game's main thread (Parse finishes its tasks on worker threads).
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using Parse;

public class ParseDataHandler
{
	#region Public Methods
	/// <summary>
	/// An access list giving the owner and the public the rights asked for.
	/// </summary>
	public ParseACL GetACL(ParseUser user, bool ownerRead, bool ownerWrite, bool publicRead, bool publicWrite)
	{
		ParseACL acl = new ParseACL();
		acl.SetReadAccess(user, ownerRead);
		acl.SetWriteAccess(user, ownerWrite);
		acl.PublicReadAccess = publicRead;
		acl.PublicWriteAccess = publicWrite;
		return acl;
	}

	/// <summary>
	/// Saves the signed-in user's email; the callbacks come on the main thread.
	/// </summary>
	public void UpdateUserEmail(string email, Action onSuccess, Action<ParseHelpers.ParseError, string> onFailed)
	{
		ParseUser user = ParseUser.CurrentUser;
		if (user == null)
		{
			if (onFailed != null)
				onFailed(ParseHelpers.ParseError.UserInvalidCredentials, "No user is signed in!");
			return;
		}

		user.Email = email;
		Task save = user.SaveAsync();
		OnMainThread(save, () =>
		{
			if (ParseHelpers.CheckUserCancelledOrFaultedProcess(save, onFailed))
				return;

			if (onSuccess != null)
				onSuccess();
		});
	}

	/// <summary>
	/// Calls onDone on the main thread once the task has finished, through the GameManager's
	/// coroutines.
	/// </summary>
	public static void OnMainThread(Task task, Action onDone)
	{
		GameManager.Instance.CoroutineProvider(WaitForTask(task, onDone));
	}
	#endregion

	#region Private Methods
	private static IEnumerator WaitForTask(Task task, Action onDone)
	{
		while (!task.IsCompleted)
		{
			yield return null;
		}

		onDone();
	}
	#endregion
}
