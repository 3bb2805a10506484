// Stand-in for the GameAnalytics library (GA.API): each event is logged with Debug.Log.
using UnityEngine;

public static class GA {
	/// <summary>
	/// Each method here only logs; the real library sends events onward.
	/// </summary>
	public static class API {
		public static class Design {
			public static void NewEvent(string eventName) {
				Debug.Log("GA.Design.NewEvent(" + eventName + ")");
			}
		}

		public static class Business {
			public static void NewEvent(string eventName, string currency, int amount) {
				Debug.Log(string.Format("GA.Business.NewEvent({0}, {1}, {2})", eventName, currency, amount));
			}
		}

		public static class Error {
			public static void NewErrorEvent(GA_Error.SeverityType severity, string message) {
				Debug.Log(string.Format("GA.Error.NewErrorEvent({0}, {1})", severity, message));
			}
		}
	}
}

public static class GA_Error {
	public enum SeverityType { critical, error, warning, info, debug }
}
