// Stand-in for the Parse SDK's ParseUser: accounts in the in-process store. As the sign-in code expects, a refused
// log-in or a sign-up with a taken user name completes its task normally and leaves CurrentUser null.
using System.Threading.Tasks;

namespace Parse
{
	[ParseClassName("_User")]
	public class ParseUser : ParseObject
	{
		static ParseUser _currentUser;

		public static ParseUser CurrentUser
		{
			get { lock (Lock) return _currentUser; }
			private set { lock (Lock) _currentUser = value; }
		}

		[ParseFieldName("username")]
		public string Username { get { return GetProperty<string>(); } set { SetProperty(value); } }

		[ParseFieldName("password")]
		public string Password { set { SetProperty(value); } }

		[ParseFieldName("email")]
		public string Email { get { return GetProperty<string>(); } set { SetProperty(value); } }

		public Task SignUpAsync()
		{
			lock (Lock)
			{
				if (FindRow(Username, null) != null)
				{
					CurrentUser = null;
					return Task.CompletedTask;
				}
				Save();
				CurrentUser = this;
			}
			return Task.CompletedTask;
		}

		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			lock (Lock)
			{
				System.Collections.Generic.Dictionary<string, object> row = FindRow(username, password);
				CurrentUser = row != null ? (ParseUser)FromRow("_User", typeof(ParseUser), row) : null;
				return Task.FromResult(CurrentUser);
			}
		}

		public static void LogOut()
		{
			CurrentUser = null;
		}

		// A stored user with this name (and this password unless null); caller holds Lock.
		static System.Collections.Generic.Dictionary<string, object> FindRow(string username, string password)
		{
			foreach (System.Collections.Generic.Dictionary<string, object> row in Rows("_User"))
			{
				object name, pass;
				row.TryGetValue("username", out name);
				row.TryGetValue("password", out pass);
				if ((string)name == username && (password == null || (string)pass == password))
					return row;
			}
			return null;
		}
	}
}
