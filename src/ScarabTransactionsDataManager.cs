/*
 * The scarab ledger on Parse: every scarab purchase or spend is saved as a ScarabTransaction and
 * added to the signed-in user's "ScarabTransactions" relation. Nothing is recorded while no Parse
 * user is signed in.
 */
using System.Threading.Tasks;
using Parse;
using UnityEngine;

public class ScarabTransactionsDataManager
{
	private ParseDataHandler _parseHandler = new ParseDataHandler();

	/// <summary>
	/// One entry of the ledger.
	/// </summary>
	[ParseClassName("ScarabTransaction")]
	public class ScarabTransaction : ParseObject
	{
		[ParseFieldName("Amount")]
		public int Amount
		{
			get { return GetProperty<int>("Amount"); }
			set { SetProperty<int>(value, "Amount"); }
		}

		[ParseFieldName("Description")]
		public string Description
		{
			get { return GetProperty<string>("Description"); }
			set { SetProperty<string>(value, "Description"); }
		}
	}

	public ScarabTransactionsDataManager()
	{
		ParseObject.RegisterSubclass<ScarabTransaction>();
	}

	#region Public Methods
	public void AddScarabTransaction(int amount, string description)
	{
		ParseUser user = ParseUser.CurrentUser;
		if (user == null)
		{
			Debug.LogWarning(string.Format("Scarab transaction not recorded, no user signed in: {0} {1}", amount, description));
			return;
		}

		ScarabTransaction transaction = new ScarabTransaction();
		transaction.Amount = amount;
		transaction.Description = description;
		transaction.ACL = _parseHandler.GetACL(user, true, false, false, false);

		Task save = transaction.SaveAsync();
		ParseDataHandler.OnMainThread(save, () =>
		{
			if (save.IsFaulted || save.IsCanceled)
			{
				Debug.LogError(string.Format("Saving scarab transaction failed: {0}", description));
				return;
			}

			user.GetRelation<ScarabTransaction>("ScarabTransactions").Add(transaction);
			user.SaveAsync();
		});
	}
	#endregion
}
