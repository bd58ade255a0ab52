/*
 * Inventory item for supplies, distinguished only by its supplies type.
 */
using System;

[Serializable]
public class ItemSupplies : InventoryItem
{
    public SuppliesTypeEnum ItemType;

    public ItemSupplies()
    {
    }
}
