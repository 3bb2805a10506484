/*
 * Shows the Scarab inventory count on this object's UILabel, refreshed on enable or through
 * UpdateScarabsCount, which UIStoreEarnHandler calls on every instance after granting scarabs.
 */
using UnityEngine;

public class TotalScarabsUI : MonoBehaviour 
{
    private UILabel _countLabel;

    public void UpdateScarabsCount()
    {
        _countLabel.text = DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab).ToString();
    }

    protected void Awake()
    {
        _countLabel = GetComponent<UILabel>();
    }

    protected void OnEnable()
    {
        _countLabel.text = DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab).ToString();
    }
}
