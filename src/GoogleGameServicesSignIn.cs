using System;

/// <summary>
/// This class handles Google games services authenticating
/// </summary>
public class GoogleGameServicesSignIn : IDisposable
{
    private Action<string> _onSignInSuccess;
    private Action<string> _onSignInFailed;

    public GoogleGameServicesSignIn()
    {
        PlayGameServices.init("YOUR_GOOGLE_GAMES_CLIENT_ID", true, true, true);
        GPGManager.authenticationSucceededEvent += OnAuthenticationSucceeded;
        GPGManager.authenticationFailedEvent += OnAuthenticationFailed;

        PlayerID = DataManager.Instance.GameSettings.Get<string>("PlayerID", string.Empty);
    }

    /// <summary>
    /// Return the current status on google signed in
    /// </summary>
    public bool IsSignedIn { get {return PlayGameServices.isSignedIn();}}

    /// <summary>
    /// Return the scope the game is authorized to use (publishing etc.)
    /// </summary>
    public bool IsAuthorizationAccepted
    {
        get { return DataManager.Instance.GameSettings.Get<bool>("GoogleGameAuthAccepted", false); }
        set { DataManager.Instance.GameSettings.Set<bool>("GoogleGameAuthAccepted", value); }
    }

    /// <summary>
    /// Gets the player ID if they are signed in otherwise they will be assigned a guest ID.
    /// </summary>
    public string PlayerID { get; private set; }

    /// <summary>
    /// Sign in using the google games services, call authenticating will return callbacks if the sign in was successful or failed
    /// </summary>
    /// <param name="onSuccess">Onnce the sign in is successful this method will be called</param>
    /// <param name="onFailed">If the sign in has failed this method will be called back</param>
    public void SignIn(Action<string> onSuccess, Action<string> onFailed)
    {
        _onSignInSuccess = onSuccess;
        _onSignInFailed = onFailed;

        UnityEngine.Debug.Log("Authenticating player");
        PlayGameServices.authenticate();
    }

    /// <summary>
    /// Sign out of the google games services api
    /// </summary>
    public void SignOut()
    {
        IsAuthorizationAccepted = false;

        PlayGameServices.signOut();
    }

    public void Dispose()
    {
        GPGManager.authenticationSucceededEvent -= OnAuthenticationSucceeded;
        GPGManager.authenticationFailedEvent -= OnAuthenticationFailed;
    }

    /// <summary>
    /// Callback from the PlayServices, once authentication is completed with the internet
    /// </summary>
    /// <param name="playerID"></param>
    private void OnAuthenticationSucceeded(string playerID)
    {
        UnityEngine.Debug.Log("GPG: Google Signed in...");

        PlayerID = playerID;
        UnityEngine.Debug.Log("Player ID: " + playerID);

        // Update local data
        DataManager.Instance.GameSettings.Set<string>("PlayerID", playerID);

        UnityEngine.Debug.Log("IsAuthorizationAccepted!");
        IsAuthorizationAccepted = true;

        if (_onSignInSuccess != null)
            _onSignInSuccess(playerID);
    }

    /// <summary>
    /// Callback from the PlayServices, should a failure occur/decline by the player to authorize publishing to facebook
    /// </summary>
    /// <param name="error"></param>
    private void OnAuthenticationFailed(string error)
    {
        UnityEngine.Debug.Log("GPG: Google Signed in failed!");

        if (_onSignInFailed != null)
            _onSignInFailed.Invoke(error);
    }
}
