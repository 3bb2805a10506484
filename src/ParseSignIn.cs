using System;
using Parse;

public class ParseSignIn
{
    ParseDataHandler _parseHandler = new ParseDataHandler();

    /// <summary>
    /// Subclass for extending functionality
    /// </summary>
    [ParseClassName("_User")]
    public class GameUser : ParseUser
    {
        [ParseFieldName("ScarabTransactions")]
        public ParseRelation<ScarabTransactionsDataManager.ScarabTransaction> ScarabTransactions
        {
            get { return GetRelationProperty<ScarabTransactionsDataManager.ScarabTransaction>("ScarabTransactions"); }
        }

        [ParseFieldName("Leaderboard")]
        public ParseRelation<LeaderboardDataManager.Leaderboard> Leaderboard
        {
            get { return GetRelationProperty<LeaderboardDataManager.Leaderboard>("Leaderboard"); }
        }
    }

    /// <summary>
    /// Store current signed in state
    /// </summary>
    public bool IsSignedIn { get; private set; }

    /// <summary>
    /// Provides access to a simple user object provided by Parse
    /// </summary>
    public GameUser CurrentUser { get { return (GameUser)ParseUser.CurrentUser; } }

    /// <summary>
    /// Returns whether an account was created on Parse
    /// </summary>
    public bool IsAccountCreated
    {
        get { return DataManager.Instance.PlayerData.ParseAccountCreated; }

        private set
        {
            DataManager.Instance.PlayerData.SetParseAccountCreated(value);
        }
    }

    public ParseSignIn()
    {
        ParseObject.RegisterSubclass<GameUser>();

        if (ParseUser.CurrentUser != null)
            IsSignedIn = true;
    }

    /// <summary>
    /// This method allows you to check if a username is available
    /// </summary>
    /// <param name="username">Validate if this username is available</param>
    /// <param name="onSuccess">Call back</param>
    /// <param name="onFailed">Call back</param>
    public void CheckUsername(string username, Action<string, int> onSuccess, Action<ParseHelpers.ParseError, string> onFailed)
    {
        ParseQuery<LeaderboardDataManager.Leaderboard> query;

        try
        {
            UnityEngine.Debug.Log("Assigning Query");
            query = new ParseQuery<LeaderboardDataManager.Leaderboard>().WhereEqualTo("Username", username);

        } catch (ArgumentNullException)
        {
            UnityEngine.Debug.Log("Exception..");
            if (onFailed != null) onFailed(ParseHelpers.ParseError.UnspecifiedError, "ERROR: retrieving username failed");
            return;
        }

        query.CountAsync().ContinueWith(count =>
        {
            if (ParseHelpers.CheckUserCancelledOrFaultedProcess(count, onFailed))
                return;

            if (onSuccess != null) onSuccess(username, count.Result);
        });
    }

    public void CheckEmail(string email, Action<string, int> onSuccess, Action<ParseHelpers.ParseError, string> onFailed)
    {
        ParseQuery<GameUser> query;

        try
        {
            UnityEngine.Debug.Log("Assigning Query");
            query = new ParseQuery<GameUser>().WhereEqualTo("email", email);

        }
        catch (ArgumentNullException)
        {
            UnityEngine.Debug.Log("Exception..");
            if (onFailed != null) onFailed(ParseHelpers.ParseError.UnspecifiedError, "ERROR: retrieving username failed");
            return;
        }

        query.CountAsync().ContinueWith(count =>
        {
            if (ParseHelpers.CheckUserCancelledOrFaultedProcess(count, onFailed))
                return;

            if (onSuccess != null) onSuccess(email, count.Result);
        });
    }

    /// <summary>
    /// Sign up to Parse
    /// </summary>
    /// <param name="username"></param>
    /// <param name="password"></param>
    /// <param name="onSuccess">Will return parse objectId, parse leaderboard ObjectId, username</param>
    /// <param name="onFailed"></param>
    public void SignUp(string username, string password, Action<string, string, string> onSuccess, 
                            Action<ParseHelpers.ParseError, string> onFailed)
    {
        if (username.Length == 0 || password.Length == 0)
        {// Error
            if (onFailed == null)
                UnityEngine.Debug.LogError("Username or Password where empty!");
            else onFailed(ParseHelpers.ParseError.UserInvalidCredentials, "Username or Password where empty!");

            return;
        }

        // Assign parse user
        GameUser user = new GameUser();
        user.Username = username;
        user.Password = password;

        // Sign up on callback will talk to parse to verify 
        UnityEngine.Debug.Log("Creating User...");
        user.SignUpAsync().ContinueWith((task) =>
        {
            if (ParseHelpers.CheckUserCancelledOrFaultedProcess(task, onFailed))
                return;

            if (ParseUser.CurrentUser == null)
            {// User is null probably already exists
                if (onFailed == null)
                    UnityEngine.Debug.LogError("User already exists!");
                else onFailed(ParseHelpers.ParseError.UserAlreadyExists, "User already exists!");

                UnityEngine.Debug.Log("User Already Exists: Username: " + username);
                return;
            }

            // Assign Public ACL to leaderboard
            LeaderboardDataManager.Leaderboard leaderboard = new LeaderboardDataManager.Leaderboard();
            leaderboard.Username = username;
            leaderboard.Score = 0;
            leaderboard.ACL = _parseHandler.GetACL(user, true, true, true, false);
            
            UnityEngine.Debug.Log("Saving Leaderboard...");
            leaderboard.SaveAsync().ContinueWith( (saveLeaderboard) =>
            {
                if (ParseHelpers.CheckUserCancelledOrFaultedProcess(saveLeaderboard, onFailed))
                    return;
                
                // Set the user parse object's ACL
                user.ACL =_parseHandler.GetACL(user, true, false, false, false);
                
                // Get the leaderboard object and add it the ScarabTransactions object to the parse user
                user.Leaderboard.Add(leaderboard);

                UnityEngine.Debug.Log("Saving relation between user and leaderboard...");
                user.SaveAsync().ContinueWith( saveLeaderboardRelation => {
                    
                    if (ParseHelpers.CheckUserCancelledOrFaultedProcess(saveLeaderboardRelation, onFailed))
                                return;

                    if (onSuccess != null) onSuccess(ParseUser.CurrentUser.ObjectId, leaderboard.ObjectId, user.Username);
                    IsSignedIn = true;
                    IsAccountCreated = true;
                });
                
            });
        });
    }

    /// <summary>
    /// Sign in to Parse.Com
    /// </summary>
    /// <param name="username">Username of the player</param>
    /// <param name="password">Password</param>
    /// <param name="onSucess">Returns parse ObjectId</param>
    /// <param name="onFailed">Error description, ParseError</param>
    public void SignIn(string username, string password, Action<string> onSucess, Action<ParseHelpers.ParseError, string> onFailed)
    {
        if (username.Length == 0 || password.Length == 0)
        {// Error
            if (onFailed == null)
                UnityEngine.Debug.LogError("Username or Password where empty!");
            else onFailed(ParseHelpers.ParseError.UserInvalidCredentials, "Username or Password where empty!");
            
            return;
        }

        ParseUser.LogInAsync(username, password).ContinueWith( (loginDoneTask) =>
        {
            if (ParseHelpers.CheckUserCancelledOrFaultedProcess(loginDoneTask, onFailed))
                        return;

            if (ParseUser.CurrentUser == null)
            {// Invalid credentials
                if (onFailed == null)
                    UnityEngine.Debug.LogError("Invalid credentials specified!");
                else
                    onFailed(ParseHelpers.ParseError.UserInvalidCredentials, "Invalid credentials specified!");

                return;
            }

            IsSignedIn = true;

            if (onSucess != null) onSucess(ParseUser.CurrentUser.ObjectId);
        });
    }

    /// <summary>
    /// Sign out of parse
    /// </summary>
    public void SignOut()
    {
        if (!IsSignedIn)
        {
            UnityEngine.Debug.LogWarning("User not currently signed in.");
            return;
        }

        ParseUser.LogOut();
        IsSignedIn = false;
    }
}
