/*
 * A singleton, created on first use, that runs a two-stage sign-in. GoogleGameService signs in
 * first, and ParseSignIn then logs in with an account keyed on the returned player id. The
 * ParseSignIn callbacks only record their results in fields and set _parseState. The WaitForParse
 * coroutine checks that state each frame and then acts on it, falling back once between sign-in
 * and sign-up before calling the caller's success or failure action. IsProcessing blocks
 * overlapping SignIn and SignOut calls while a flow is running.
 */
using UnityEngine;
using System;
using System.Collections;

public class SignInManager : IDisposable
{
	private static SignInManager _instance;
	
	private GoogleGameServicesSignIn _googleGameService;
	private ParseSignIn _parseSignin;
    private FacebookSignIn _facebookSignIn;

    private Action _onSignInSuccess;
	private Action<string> _onSignInFailed;

    /// <summary>
    /// Waiting is set before each ParseSignIn call and is replaced by exactly one of the result
    /// callbacks; WaitForParse sets it back to None when it finishes handling.
    /// </summary>
    private enum ParseState
	{
		None,
		Waiting,
		SignInSuccess,
		SignInFailed,
		SignUpSuccess,
		SignUpFailed
	}

    private ParseState _parseState;
	private string _objectId;
	private string _leaderboardId;
	private string _username;
	private ParseHelpers.ParseError _errorType;
	private string _error;
	/// <summary>
	/// Allows a single fallback between sign-in and sign-up per SignIn call; SignIn clears it.
	/// </summary>
	private bool _hasRetried;

    public SignInManager()
	{

	}

    public static SignInManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SignInManager();
			}

			return _instance;
		}
	}

    public bool IsProcessing { get; private set; }

    public GoogleGameServicesSignIn GoogleGameService
	{
		get
		{
			if (_googleGameService == null)
			{
				_googleGameService = new GoogleGameServicesSignIn();
			}

			return _googleGameService;
		}
	}

	public ParseSignIn ParseSignIn
	{
		get
		{
			if (_parseSignin == null)
			{
				_parseSignin = new ParseSignIn();
			}

			return _parseSignin;
		}
	}

    public FacebookSignIn Facebook
    {
        get
        {
            if (_facebookSignIn == null)
            {
                _facebookSignIn = new FacebookSignIn();
            }

            return _facebookSignIn;
        }
    }

	public void Dispose()
	{
		GoogleGameService.Dispose();
	}

	/// <summary>
	/// The callbacks stay stored until a branch of the flow ends it. A call made while IsProcessing
	/// is set is ignored with a warning, and the earlier callbacks are kept.
	/// </summary>
	public void SignIn(Action onSignInSuccess, Action<string> onSignInFailed)
	{
		if (IsProcessing)
		{
			Debug.LogWarning("SignInManager is still processing...");
			return;
		}

		IsProcessing = true;
		_hasRetried = false;
		_onSignInSuccess = onSignInSuccess;
		_onSignInFailed = onSignInFailed;

		Debug.Log("Google Signing in...");
		GoogleGameService.SignIn(OnGoogleSignInSuccess, OnGoogleSignInFailed);
	}

	public void SignOut()
	{
        if (IsProcessing)
		{
			Debug.LogWarning("SignInManager is still processing...");
			return;
		}

		// SaveAll runs while the services are still signed in; after signing out only a local save
		// is made.
		DataManager.Instance.SaveAll();

        GoogleGameService.SignOut();
        ParseSignIn.SignOut();
        DataManager.Instance.SaveAllLocal();
	}

	/// <summary>
	/// Must be started with _parseState already Waiting, otherwise it returns at once. It waits by
	/// checking the state at each end of frame and then turns the recorded callback result into the
	/// next action.
	/// </summary>
	private IEnumerator WaitForParse()
	{
        if (_parseState == ParseState.None)
		{
			Debug.Log("Parse State == None. Set to ParseState.Waiting before calling this Coroutine.");
            yield break;
        }

		while (_parseState == ParseState.Waiting)
		{
			yield return new WaitForEndOfFrame();
        }

		Debug.Log(string.Format("Parse State is: {0}", _parseState.ToString()));

		switch (_parseState)
        {
			case ParseState.SignInFailed:
				Debug.LogError(string.Format("Parse failed to Sign in! {0}, {1}", _errorType.ToString(), _error));

                // A first invalid-credentials failure is treated as a missing account. A fresh
                // coroutine is started in Waiting state before SignUp is called, and yield break
                // leaves this one without resetting _parseState, so the new coroutine sees the
                // sign-up result.
                if (_errorType == ParseHelpers.ParseError.UserInvalidCredentials && !_hasRetried)
                {
					_hasRetried = true;
					_parseState = ParseState.Waiting;
					GameManager.Instance.CoroutineProvider(WaitForParse());

					ParseSignIn.SignUp(GoogleGameService.PlayerID, GoogleGameService.PlayerID + "PASSWORD_SUFFIX_PLACEHOLDER", OnParseSignUpSuccess, OnParseSignUpFailed);
					yield break;
                }

                IsProcessing = false;
				if (_onSignInFailed != null)
				{
					_onSignInFailed(_error);
				}
				break;

			case ParseState.SignInSuccess:
				Debug.Log("Parse Sign in successfull!");
				Debug.Log("Getting User's email from Parse...");

				string email = Parse.ParseUser.CurrentUser.Email;
				if (string.IsNullOrEmpty(email))
				{
					Debug.Log("Email is Null or Empty...");
					// An empty string is stored rather than null so the PlayerEmailAddress setting
					// always holds a string.
					email = string.Empty;
				}

				Debug.Log("User Email: " + email);

				DataManager.Instance.GameSettings.Set<string>("PlayerEmailAddress", email);
				DataManager.Instance.SaveAll();

				IsProcessing = false;
				if (_onSignInSuccess != null)
				{
					_onSignInSuccess();
				}
				break;

			case ParseState.SignUpFailed:
				Debug.Log("Parse Sign Up Failed");

				// The reverse fallback: an existing account on the first attempt leads to one
				// sign-in with the same credentials, handed over to a new coroutine in the same
				// way.
				if (_errorType == ParseHelpers.ParseError.UserAlreadyExists && !_hasRetried)
				{
					_hasRetried = true;
					Debug.Log("Trying Parse Sign In...");
					_parseState = ParseState.Waiting;
					GameManager.Instance.CoroutineProvider(WaitForParse());

					ParseSignIn.SignIn(GoogleGameService.PlayerID, GoogleGameService.PlayerID + "PASSWORD_SUFFIX_PLACEHOLDER", OnParseSignInSuccess, OnParseSignInFailed);
					yield break;
				}

                Debug.LogError(string.Format("Parse failed to Sign up! {0}, {1}", _errorType.ToString(), _error));

                IsProcessing = false;
				if (_onSignInFailed != null)
				{
					_onSignInFailed(_error);
				}
				break;

			case ParseState.SignUpSuccess:
				Debug.Log("Parse Sign up successfull!");

				// A new account starts its local and leaderboard highscores at 0 and takes its
				// leaderboard field id and username from the sign-up callback.
				DataManager.Instance.PlayerData.SetLeaderboardFieldID(_leaderboardId);
                DataManager.Instance.PlayerData.SetHighscore(0);
				DataManager.Instance.Leaderboard.SetHighscore(0);
				DataManager.Instance.Leaderboard.SetUsername(_username);
                DataManager.Instance.SaveAll();

                IsProcessing = false;
				if (_onSignInSuccess != null)
				{
					_onSignInSuccess();
				}
				break;

			default:
				// No caller callback runs in this branch, and IsProcessing is left unchanged.
				Debug.Log(string.Format("Unknown or Invalid Parse State! Parse State: {0}", _parseState.ToString()));
				break;
        }
        // Reached only when no hand-off took place, so the next flow starts from None.
        _parseState = ParseState.None;
    }

	private void OnGoogleSignInSuccess(string playerId)
	{
        Debug.Log("Google Signed in successfully!");
		// The Google player id becomes the stored username and is the key for the ParseSignIn
		// account.
		DataManager.Instance.PlayerData.SetUsername(playerId);
        DataManager.Instance.PlayerData.Save(DataProcessType.LocalOnly);

		Debug.Log("Parse Sign in...");
		// Waiting must be set before the coroutine starts, or WaitForParse would see None and exit
		// at once.
		_parseState = ParseState.Waiting;
		GameManager.Instance.StartCoroutine(WaitForParse());
		ParseSignIn.SignIn(playerId, playerId + "PASSWORD_SUFFIX_PLACEHOLDER", OnParseSignInSuccess, OnParseSignInFailed);
	}

	private void OnGoogleSignInFailed(string error)
	{
		Debug.LogError(string.Format("Google Game Services failed to Sign in! {0}", error));

        IsProcessing = false;
		if (_onSignInFailed != null)
		{
			_onSignInFailed(error);
		}
	}

	/// <summary>
	/// This callback and the three below it only record the outcome; WaitForParse reacts to it on
	/// its next frame check.
	/// </summary>
	private void OnParseSignUpFailed(ParseHelpers.ParseError errorType, string error)
	{
		_errorType = errorType;
		_error = error;

        _parseState = ParseState.SignUpFailed;
	}

	private void OnParseSignInSuccess(string objectId)
	{
		_objectId = objectId;
        _parseState = ParseState.SignInSuccess;
    }

	private void OnParseSignUpSuccess(string objectId, string leaderboardId, string username)
	{
		_objectId = objectId;
        _leaderboardId = leaderboardId;
        _username = username;

		_parseState = ParseState.SignUpSuccess;
	}

	private void OnParseSignInFailed(ParseHelpers.ParseError errorType, string error)
	{
		_errorType = errorType;
		_error = error;

        _parseState = ParseState.SignInFailed;
    }
}
