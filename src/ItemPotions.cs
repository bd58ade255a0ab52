/*
 * Inventory item for a potion, carrying one bonus type and its value.
 */
using System;

[Serializable]
public class ItemPotions : InventoryItem
{
    public BonuseType Bonuse;
    public float Value;

    public ItemPotions()
    {
    }

    public override string ToString()
    {
        return string.Format("[ItemPotions]:Bonuse {0}, Value {1}, id {2}", Bonuse, Value, StuffId);
    }
}
