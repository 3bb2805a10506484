using System;
using Facebook;

/// <summary>
/// This class allows you to interface into Facebook's social SDK
/// </summary>
public class FacebookSignIn
{
    /// <summary>
    /// Private members
    /// </summary>
    private bool _initComplete;

    /// <summary>
    /// Return the current status on signed in
    /// </summary>
    public bool IsSignedIn { get { return FB.IsLoggedIn; } }

    /// <summary>
    /// The OnSignInSuccess action takes no parameters
    /// </summary>
    public Action OnSignInSuccess;
    
    /// <summary>
    /// The OnSignInFailed action takes no parameters
    /// </summary>
    public Action OnSignInFailed;

    public FacebookSignIn() 
    {
        FB.Init(OnInitComplete, OnHideUnity);
    }

    /// <summary>
    /// Sign in using the facebook api, call authenticating will return callbacks if the sign in was successful or failed
    /// </summary>
    /// <param name="onSuccess">Onnce the sign in is successful this method will be called</param>
    /// <param name="onFailed">If the sign in has failed this method will be called back</param>
    public void SignIn(Action onSuccess, Action onFailed)
    {
        // Store the callbacks for later
        OnSignInSuccess = onSuccess;
        OnSignInFailed = onFailed;

        if (_initComplete)
        {// Init is complete we can now login
            FB.Login("email,publish_actions", SingInCallback);
        } else
        {
            // Assign a coroutine and wait for FB to complete initialization
            GameManager.Instance.CoroutineProvider(SignInCoroutine(onSuccess, onFailed));
        }
    }

    /// <summary>
    /// Logout the player from Facebook api
    /// </summary>
    public void SignOut()
    {
        if (_initComplete)
        {
            FB.Logout();
        }
    }

    private System.Collections.IEnumerator SignInCoroutine(Action onSuccess, Action onFailed){

        while (!_initComplete)
            yield return new UnityEngine.WaitForFixedUpdate();

        SignIn(onSuccess, onFailed);
    }

    /// <summary>
    /// From FB.Login, called on callback.
    /// </summary>
    /// <param name="result"></param>
    private void SingInCallback(FBResult result) {
        if (result.Error != null)
        {
            UnityEngine.Debug.Log("Error Response: " + result.Error);
            if (OnSignInFailed != null) OnSignInFailed.Invoke();
        } else if (!FB.IsLoggedIn)
        {
            UnityEngine.Debug.Log("Login cancelled by Player");
            if (OnSignInFailed != null) OnSignInFailed.Invoke();
        } else
        {
            UnityEngine.Debug.Log("Login was successful!");
            if (OnSignInSuccess != null) OnSignInSuccess.Invoke();
        }
    }

    /// <summary>
    /// On call back from FB Init
    /// </summary>
    private void OnInitComplete()
    {
        _initComplete = true;
        UnityEngine.Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
    }

    /// <summary>
    /// On call back from FB Init
    /// </summary>
    /// <param name="isGameShown"></param>
    private void OnHideUnity(bool isGameShown)
    {
        UnityEngine.Debug.Log("Is game showing? " + isGameShown);
    }
}
