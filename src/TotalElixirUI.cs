/*
 * Shows the ElixirOfLife inventory count on this object's UILabel, refreshed whenever the object
 * is enabled or UpdateElixirCount is called.
 */
using UnityEngine;

public class TotalElixirUI : MonoBehaviour 
{
    private UILabel _countLabel;

    public void UpdateElixirCount()
    {
        _countLabel.text = DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.ElixirOfLife).ToString();
    }

    protected void Awake()
    {
        _countLabel = GetComponent<UILabel>();
    }

    protected void OnEnable()
    {
        _countLabel.text = DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.ElixirOfLife).ToString();
    }
}
