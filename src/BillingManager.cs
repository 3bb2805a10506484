/*
 * Wraps the Unibiller store for the game's in-app purchases: scarab packs and a remove-adverts
 * unlock. Init registers the store callbacks and starts the store. When the store reports ready,
 * OnBillerReady enables buying, checks whether adverts were already removed and, once per install,
 * restores past transactions. Enum values are turned into store ids with GetPurchasableItemID, and
 * completed purchases are turned back into enum values with GetEnumFromPurchasableItem. A
 * completed purchase either sets HasRemovedAdverts or credits scarabs, saves through DataManager
 * and raises the matching Action.
 */
using UnityEngine;
using System;

public class BillingManager
{
    /// <summary>
    /// Created lazily on first access. The constructor does not touch the store, so Init must still
    /// be called once before buying or asking for prices.
    /// </summary>
    public static BillingManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BillingManager();
            }

            return _instance;
        }
    }
    private static BillingManager _instance;

    /// <summary>
    /// Only becomes true after OnBillerReady receives SUCCESS or SUCCESS_WITH_ERRORS.
    /// </summary>
    public bool IsBillerEnabled { get; private set; }

    /// <summary>
    /// Only ever set to true in this class: by the startup check, by a completed purchase or by a
    /// restore.
    /// </summary>
    public bool HasRemovedAdverts { get; private set; }

    /// <summary>
    /// Raised after scarabs are credited and saved, and after every TotalScarabsUI in the scene has
    /// been refreshed.
    /// </summary>
    public Action OnScarabsBought;

    public Action OnRemoveAdvertsBought;

    public enum PurchasableItems
    {
        None = 0,

        PileOfScarabs = 1,

        PouchOfScarabs = 2,

        SackOfScarabs = 3,

        MagicalCrateOfScarabs = 4,

        CrateOfScarabs = 5,

        ChestOfScarabs = 6,

        SarcophagusOfScarabs = 7,

        RemoveAdverts = 8,
    }

    /// <summary>
    /// Each store id here has one matching case in both GetPurchasableItemID and
    /// GetEnumFromPurchasableItem. Adding a product means updating both switches, plus
    /// GetScarabAmountToGive for scarab packs.
    /// </summary>
    private const string ID_PILE_OF_SCARABS = "bungeemummy.scarabs.100";

    private const string ID_POUCH_OF_SCARABS = "bungeemummy.scarabs.220";

    private const string ID_SACK_OF_SCARABS = "bungeemummy.scarabs.490";

    private const string ID_MAGICAL_CRATE_OF_SCARABS = "bungeemummy.scarabs.900";

    private const string ID_CRATE_OF_SCARABS = "bungeemummy.scarabs.2400";

    private const string ID_CHEST_OF_SCARABS = "bungeemummy.scarabs.6900";

    private const string ID_SARCOPHAGUS_SCARABS = "bungeemummy.scarabs.18500";

    private const string ID_REMOVE_ADVERTS = "bungeemummy.adfreeversion";

    /// <summary>
    /// The handlers are attached before Initialise, so the ready callback cannot fire before
    /// OnBillerReady is listening.
    /// </summary>
    public void Init()
    {
        Unibiller.onBillerReady += OnBillerReady;

        Unibiller.onPurchaseCancelled += OnPurchaseCancelled;

        Unibiller.onPurchaseFailed += OnPurchaseFailed;

        Unibiller.onPurchaseCompleteEvent += OnPurchaseComplete;

        Debug.Log("Initializing Billing...");

        Unibiller.Initialise(null);
    }

    /// <summary>
    /// The enum value is first mapped to a store id, and that id is used to look up the store item.
    /// </summary>
    public void BuyItem(PurchasableItems item)
    {
        Unibiller.initiatePurchase(Unibiller.GetPurchasableItemById(this.GetPurchasableItemID(item)), String.Empty);
    }

    /// <summary>
    /// PurchasableItems.None, or any value outside the enum, logs a warning and yields an empty
    /// string instead of an id.
    /// </summary>
    private string GetPurchasableItemID(PurchasableItems item)
    {
        switch (item)
        {
            case PurchasableItems.PileOfScarabs:
                return ID_PILE_OF_SCARABS;

            case PurchasableItems.PouchOfScarabs:
                return ID_POUCH_OF_SCARABS;

            case PurchasableItems.SackOfScarabs:
                return ID_SACK_OF_SCARABS;

            case PurchasableItems.MagicalCrateOfScarabs:
                return ID_MAGICAL_CRATE_OF_SCARABS;

            case PurchasableItems.CrateOfScarabs:
                return ID_CRATE_OF_SCARABS;

            case PurchasableItems.ChestOfScarabs:
                return ID_CHEST_OF_SCARABS;

            case PurchasableItems.SarcophagusOfScarabs:
                return ID_SARCOPHAGUS_SCARABS;

            case PurchasableItems.RemoveAdverts:
                return ID_REMOVE_ADVERTS;

            case PurchasableItems.None:
            default:
                Debug.LogWarning(String.Format("Invalid item specified: {0}", item.ToString()));
                return String.Empty;
        }
    }

    /// <summary>
    /// Reverse of GetPurchasableItemID, matched on the store item's Id. An unknown id logs the
    /// item's name and maps to None.
    /// </summary>
    private BillingManager.PurchasableItems GetEnumFromPurchasableItem(PurchasableItem purchasableItem)
    {
        switch (purchasableItem.Id)
        {
            case ID_PILE_OF_SCARABS:
                return PurchasableItems.PileOfScarabs;

            case ID_POUCH_OF_SCARABS:
                return PurchasableItems.PouchOfScarabs;

            case ID_SACK_OF_SCARABS:
                return PurchasableItems.SackOfScarabs;

            case ID_MAGICAL_CRATE_OF_SCARABS:
                return PurchasableItems.MagicalCrateOfScarabs;

            case ID_CRATE_OF_SCARABS:
                return PurchasableItems.CrateOfScarabs;

            case ID_CHEST_OF_SCARABS:
                return PurchasableItems.ChestOfScarabs;

            case ID_SARCOPHAGUS_SCARABS:
                return PurchasableItems.SarcophagusOfScarabs;

            case ID_REMOVE_ADVERTS:
                return PurchasableItems.RemoveAdverts;

            default:
                Debug.LogWarning(String.Format("Invalid item specified: {0}", purchasableItem.name));
                return PurchasableItems.None;
        }
    }

    /// <summary>
    /// Fixed payout per pack, for example PouchOfScarabs gives 880. None, RemoveAdverts and unknown
    /// values warn and return -1.
    /// </summary>
    public int GetScarabAmountToGive(PurchasableItems item)
    {
        switch (item)
        {
            case PurchasableItems.PileOfScarabs:
                return 400;

            case PurchasableItems.PouchOfScarabs:
                return 880;

            case PurchasableItems.SackOfScarabs:
                return 1960;

            case PurchasableItems.MagicalCrateOfScarabs:
                return 3600;

            case PurchasableItems.CrateOfScarabs:
                return 9600;

            case PurchasableItems.ChestOfScarabs:
                return 27600;

            case PurchasableItems.SarcophagusOfScarabs:
                return 66300;

            case PurchasableItems.None:
            case PurchasableItems.RemoveAdverts:
            default:
                Debug.LogWarning(String.Format("Invalid item specified: {0}", item.ToString()));
                return -1;
        }
    }

    /// <summary>
    /// Goes through the same enum-to-id lookup as BuyItem and returns the store's localized price
    /// text.
    /// </summary>
    public string GetItemLocalPrice(PurchasableItems item)
    {
        return Unibiller.GetPurchasableItemById(this.GetPurchasableItemID(item)).localizedPriceString;
    }

    /// <summary>
    /// Both the store's purchase count and the locally saved flag must agree before
    /// HasRemovedAdverts is set. A count of 0, or a count of 1 with the flag unset, changes
    /// nothing. A count above 1 is logged and sent as a critical error event.
    /// </summary>
    private void GetRemoveAdvertPurchased()
    {
        int purchasedValue = Unibiller.GetPurchaseCount(ID_REMOVE_ADVERTS);

        if (purchasedValue == 1 && DataManager.Instance.GameSettings.Get<bool>("StoreRemoveAdvertsPurchased", false))
        {
            HasRemovedAdverts = true;
        }
        else
        {
            if (purchasedValue > 1)
            {
                Debug.LogError(String.Format("Invalid purchase amount value for Remove Adverts. Value = {0}", purchasedValue.ToString()));
                GA.API.Error.NewErrorEvent(GA_Error.SeverityType.critical, String.Format("Invalid purchase amount value for Remove Adverts. Value = {0}", purchasedValue.ToString()));
            }
        }
    }

    private void RestoreData()
    {
        // The setting defaults to true, so a fresh install restores. OnTransactionsRestored clears
        // it only after a successful restore.
        bool shouldRestoreTransactions = DataManager.Instance.GameSettings.Get<bool>("BillingRestoreTransactions", true);

        if (shouldRestoreTransactions == false)
            return;

        Debug.Log("BillingManager: Restoring Transactions...");

        // Subscribed just before the request. The handler removes itself, so each restore gets a
        // single callback.
        Unibiller.onTransactionsRestored += OnTransactionsRestored;

        Unibiller.restoreTransactions();
    }

    #region Callbacks

    void OnBillerReady(UnibillState state)
    {
        switch (state)
        {
            case UnibillState.SUCCESS:
            case UnibillState.SUCCESS_WITH_ERRORS:
                Debug.Log("BillingManager is ready.");
                IsBillerEnabled = true;
                
                // Runs before RestoreData, so a stored unlock is applied from local data even if
                // the restore is skipped or fails.
                GetRemoveAdvertPurchased();

                RestoreData();

                break;

            // CRITICAL_ERROR and any unlisted state leave buying disabled. Nothing here retries.
            case UnibillState.CRITICAL_ERROR:
            default:
                Debug.Log("BillingManager Init failed.");

                IsBillerEnabled = false;
                break;
        }
    }

    void OnPurchaseCancelled(PurchasableItem item)
    {
        GA.API.Design.NewEvent("Monetization:PurchaseCancelled");
    }

    void OnPurchaseFailed(PurchasableItem item)
    {
        GA.API.Design.NewEvent("Monetization:PurchaseFailed");
    }

    void OnPurchaseComplete(PurchaseEvent item)
    {
        //Send IAP events with both the item specific data and with "ALLITEMS" event name
        GA.API.Design.NewEvent("Monetization:PurchaseComplete");

        // The price is sent in hundredths of the local currency, for example 0.99 becomes 99. The
        // same amount goes once under the shared event name and once under the item's own name.
        GA.API.Business.NewEvent("IAP:AllItems", item.PurchasedItem.isoCurrencySymbol, Mathf.RoundToInt((float)item.PurchasedItem.priceInLocalCurrency * 100f));

        GA.API.Business.NewEvent(String.Format("IAP:{0}", item.PurchasedItem.name), item.PurchasedItem.isoCurrencySymbol, Mathf.RoundToInt((float)item.PurchasedItem.priceInLocalCurrency * 100f));

        //Store Features
        if (GetEnumFromPurchasableItem(item.PurchasedItem) == PurchasableItems.RemoveAdverts)
        {
            // The unlock is stored in GameSettings and saved locally, so GetRemoveAdvertPurchased
            // will accept it on later launches.
            HasRemovedAdverts = true;

            DataManager.Instance.GameSettings.Set<bool>("StoreRemoveAdvertsPurchased", true);

            DataManager.Instance.SaveAllLocal();

            HoneyTracksManagerBase.Space("Android").TrackVirtualCurrencyPurchase(1, "Advert Free Feature", "N/A", (double)item.PurchasedItem.priceInLocalCurrency, item.PurchasedItem.isoCurrencySymbol, (double)item.PurchasedItem.priceInLocalCurrency * 0.7, item.PurchasedItem.isoCurrencySymbol);

            if (OnRemoveAdvertsBought != null)
                OnRemoveAdvertsBought();
        }
        else //Scarabs
        {
            // The item is mapped to its enum a second time here. An id that maps to None reaches
            // GetScarabAmountToGive and yields -1.
            int scarabsToGive = GetScarabAmountToGive(GetEnumFromPurchasableItem(item.PurchasedItem));

            HoneyTracksManagerBase.Space("Android").TrackVirtualCurrencyPurchase(scarabsToGive, "Scarabs", "N/A", (double)item.PurchasedItem.priceInLocalCurrency, item.PurchasedItem.isoCurrencySymbol, (double)item.PurchasedItem.priceInLocalCurrency * 0.7, item.PurchasedItem.isoCurrencySymbol);

            DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, scarabsToGive);

            // The store receipt is kept with the transaction record. SaveAll then persists the
            // inventory change before any UI or listener reacts.
            DataManager.Instance.ScarabTransactions.AddScarabTransaction(scarabsToGive, String.Format( "Scarabs bought. Transaction ID: {0}", item.Receipt));

            DataManager.Instance.SaveAll();

            // Every TotalScarabsUI currently in the scene is refreshed so all shown totals include
            // the new scarabs.
            TotalScarabsUI[] totalScarabsUIs = UnityEngine.Object.FindObjectsOfType<TotalScarabsUI>();

            for (int i = 0; i < totalScarabsUIs.Length; i++)
            {
                totalScarabsUIs[i].UpdateScarabsCount();
            }

            if (OnScarabsBought != null)
                OnScarabsBought();
        }
    }

    void OnTransactionsRestored(bool restored)
    {
        // Unsubscribed first, so a later restoreTransactions call cannot reach this handler
        // without subscribing again.
        Unibiller.onTransactionsRestored -= OnTransactionsRestored;

        if (restored)
        {
            Debug.Log("BillingManager: Transactions successfully restored!");

            // Unlike the startup check, a purchase count of exactly 1 is enough here. The local
            // flag is written so later startup checks pass.
            if (Unibiller.GetPurchaseCount(ID_REMOVE_ADVERTS) == 1)
            {
                DataManager.Instance.GameSettings.Set<bool>("StoreRemoveAdvertsPurchased", true);

                DataManager.Instance.SaveAllLocal();

                HasRemovedAdverts = true;
            }

            // Cleared only on success, so RestoreData skips future launches. After a failure the
            // setting stays true and the restore runs again at the next ready callback.
            DataManager.Instance.GameSettings.Set<bool>("BillingRestoreTransactions", false);

            DataManager.Instance.SaveAllLocal();
        }
        else
        {
            Debug.Log("BillingManager: Transactions not restored! Retrying on the next game launch!");
        }
    }

    #endregion //Callbacks
}
