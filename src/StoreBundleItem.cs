/*
 * Runs the purchase flow for one store entry that sells either a scarab bundle or the removal of
 * adverts. A click starts an internet check and shows a confirmation dialog at the same moment, so
 * the check and the user's answer run independently. The two connection callbacks store the result
 * and clear the waiting flag. On confirmation, either that stored result is used at once or a
 * coroutine waits a frame at a time until it arrives. OnEnable fills the labels and greys out the
 * advert removal entry once it has been bought.
 */
using UnityEngine;

using System.Collections;

public class StoreBundleItem : MonoBehaviour 
{
	/// <summary>
	/// Picks both the dialog text and the label layout; None, or any value outside the listed
	/// cases, logs an error on click and only gets a price label on enable.
	/// </summary>
	public BillingManager.PurchasableItems _sellingItem;
	public UILabel _name, _scarabAmountLabel, _priceLabel;
	public UISprite _itemIcon;

    /// <summary>
    /// Holds the latest connection result; it is only meaningful once _isWaitingForConnection has
    /// gone back to false.
    /// </summary>
    private bool _hasInternetConnection;
    /// <summary>
    /// True from the click until either connection callback runs; OnPurchaseConfirm reads it to see
    /// whether the result has arrived yet.
    /// </summary>
    private bool _isWaitingForConnection;

    private const string SCARAB_AMOUNT = "+{0}";
	
	public void OnBuyButtonClick()
	{
        // Set before CheckConnection so that a callback arriving during that call clears the flag
        // rather than having it set again afterwards.
        _isWaitingForConnection = true;
        DataManager.Instance.CheckConnection(OnConnectionAvailable, OnConnectionUnavailable);

		switch(_sellingItem)
		{						
		case BillingManager.PurchasableItems.PileOfScarabs:
		case BillingManager.PurchasableItems.PouchOfScarabs:
		case BillingManager.PurchasableItems.SackOfScarabs:
		case BillingManager.PurchasableItems.MagicalCrateOfScarabs:
		case BillingManager.PurchasableItems.CrateOfScarabs:
		case BillingManager.PurchasableItems.ChestOfScarabs:
		case BillingManager.PurchasableItems.SarcophagusOfScarabs:
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", string.Format("Are you sure you want to buy {0} Scarabs?", BillingManager.Instance.GetScarabAmountToGive(_sellingItem)), "Yes", "No", false, OnPurchaseConfirm, null);
			break;
        case BillingManager.PurchasableItems.RemoveAdverts:
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", string.Format("Are you sure you want to permanently remove adverts?", BillingManager.Instance.GetScarabAmountToGive(_sellingItem)), "Yes", "No", false, OnPurchaseConfirm, null);
			break;
		case BillingManager.PurchasableItems.None:
		default:
			Debug.LogError("Store Bundle - Invalid item specified!");
			break;
		}
	}

    /// <summary>
    /// Shows the activity indicator and polls once per frame until a connection callback clears the
    /// flag, then hides the indicator and purchases or explains that a connection is needed.
    /// </summary>
    private IEnumerator WaitForConnectionCheck()
    {
        GameManager.Instance.UIContoller.ShowActivityIndicator();
        while(_isWaitingForConnection)
        {
            yield return new WaitForEndOfFrame();
        }
        GameManager.Instance.UIContoller.HideActivityIndicator();
        DoPurchase();
        
    }

    private void DoPurchase()
    {
        if (_hasInternetConnection)
        {
			BillingManager.Instance.BuyItem(_sellingItem);
        }
        else
        {
            GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "You need to connect to the internet to buy this item. Connect to WiFi, or Mobile Data and retry.", "Ok", string.Empty, false, null, null);
        }
    }

	protected void OnEnable()
	{
		switch(_sellingItem)
		{						
		case BillingManager.PurchasableItems.PileOfScarabs:
		case BillingManager.PurchasableItems.PouchOfScarabs:
		case BillingManager.PurchasableItems.SackOfScarabs:
		case BillingManager.PurchasableItems.MagicalCrateOfScarabs:
		case BillingManager.PurchasableItems.CrateOfScarabs:
		case BillingManager.PurchasableItems.ChestOfScarabs:
		case BillingManager.PurchasableItems.SarcophagusOfScarabs:
			// For example, a bundle that gives 500 scarabs shows "+500".
			_scarabAmountLabel.text = string.Format(SCARAB_AMOUNT, BillingManager.Instance.GetScarabAmountToGive(_sellingItem));
			break;
        case BillingManager.PurchasableItems.RemoveAdverts:
            // Once adverts are removed, the name, price and icon turn grey and the child button is
            // disabled, so the entry cannot be bought a second time.
            if (BillingManager.Instance.HasRemovedAdverts)
            {
                _name.color = Color.gray;
                _priceLabel.color = Color.gray;
                _itemIcon.color = Color.gray;
                GetComponentInChildren<UIButton>().isEnabled = false;
            }
            break;
		case BillingManager.PurchasableItems.None:
		default:
			break;
		}

		_priceLabel.text = BillingManager.Instance.GetItemLocalPrice(_sellingItem);
	}

    #region Events

    private void OnPurchaseConfirm()
    {
        // If the user confirms before the check has answered, the purchase is handed to the
        // coroutine; otherwise the stored result decides straight away.
        if (_isWaitingForConnection)
        {
            StartCoroutine(WaitForConnectionCheck());
            return;
        }
        DoPurchase();
    }

    private void OnConnectionAvailable()
    {
        _hasInternetConnection = true;
        _isWaitingForConnection = false;
    }

    private void OnConnectionUnavailable()
    {
        _hasInternetConnection = false;
        _isWaitingForConnection = false;
    }

    #endregion
}
