/*
 * Checks a finished Task, testing cancellation before fault. Either case logs an error, passes an
 * error code and message to the optional callback, and returns true so the caller can stop. A
 * false result means the task was neither cancelled nor faulted.
 */
using System;
using UnityEngine;
using System.Threading.Tasks;

public class ParseHelpers
{
	public enum ParseError
	{
		UserCancelled,
		FaultedProcess,
		UserAlreadyExists,
		UserLevelNotUnlocked,
		UserInvalidCredentials,
		UnspecifiedError
	}


	public static bool CheckUserCancelledOrFaultedProcess(Task task, Action<ParseError, string> onFailed)
	{
		return ParseHelpers.CheckUserCancelled(task, onFailed) || ParseHelpers.CheckFaultedProcess(task, onFailed);
	}
	
	public static bool CheckUserCancelled(Task task, Action<ParseError, string> onFailed)
	{
		if (task.IsCanceled)
		{
			UnityEngine.Debug.LogError("Something went wrong while saving data!");
			if (onFailed != null)
			{
				onFailed(ParseError.UserCancelled, "ERROR: User Cancelled!");
			}
			return true;
		}
		
		return false;
	}
	
	public static bool CheckFaultedProcess(Task task, Action<ParseError, string> onFailed)
	{
		if (task.IsFaulted)
		{
			UnityEngine.Debug.LogError("Something went wrong while saving data!");
			if (onFailed != null)
			{
				// The message includes the exception's full text.
				onFailed(ParseError.FaultedProcess, string.Format("ERROR: {0}", task.Exception.ToString()));
			}
			return true;
		}
		
		return false;
	}
}
