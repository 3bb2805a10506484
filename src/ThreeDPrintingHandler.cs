/*
 * Places the 3D-print prize orders: a JSON POST of the player's email and the item's product code to
 * the print service, signed with the game's account there. The service address is a setting
 * ("ThreeDPrintingServiceUrl"). A failed order is logged and still ends the claim.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class ThreeDPrintingHandler
{
	private const string SETTING_SERVICE_URL = "ThreeDPrintingServiceUrl";
	private const string DEFAULT_SERVICE_URL = "http://127.0.0.1:8090/orders";

	private static ThreeDPrintingHandler _instance;

	#region Singleton
	public static ThreeDPrintingHandler Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ThreeDPrintingHandler();
			}
			return _instance;
		}
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Orders the print of productCode for email; onDone runs on the main thread once the service
	/// has answered or the request has failed.
	/// </summary>
	public void ClaimReward(string email, string productCode, Action onDone)
	{
		GameManager.Instance.CoroutineProvider(PlaceOrder(email, productCode, onDone));
	}
	#endregion

	#region Private Methods
	private IEnumerator PlaceOrder(string email, string productCode, Action onDone)
	{
		Hashtable order = new Hashtable();
		order["email"] = email;
		order["productCode"] = productCode;

		string url = DataManager.Instance.GameSettings.Get<string>(SETTING_SERVICE_URL, DEFAULT_SERVICE_URL);
		string account = Convert.ToBase64String(Encoding.UTF8.GetBytes(Constants.THREE_D_PRINTING_USERNAME + ":" + Constants.THREE_D_PRINTING_PASSWORD));

		HTTP.Request request = new HTTP.Request("POST", url);
		request.headers.Set("Authorization", "Basic " + account);
		request.headers.Set("Content-Type", "application/json");
		request.Text = HTTP.JsonSerializer.Encode(order);

		yield return request.Send();

		if (request.exception != null)
		{
			Debug.LogError(string.Format("3D print order failed: {0}", request.exception.Message));
		}
		else if (request.response.status >= 300)
		{
			Debug.LogError(string.Format("3D print order refused: {0} {1}", request.response.status, request.response.Text));
		}
		else
		{
			Debug.Log(string.Format("3D print order placed: {0}", request.response.Text));
		}

		if (onDone != null)
		{
			onDone();
		}
	}
	#endregion
}
