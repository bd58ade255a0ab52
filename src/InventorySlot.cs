/*
 * A serializable slot holding one item or null. The constants are SlotType values and also indexes
 * into Inventory.equip; the Rect Position is excluded from serialization.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using System;

[Serializable]
public class InventorySlot
{
    internal const int Weapon = 0;
    internal const int ShodWeapon = 1;
    internal const int Helm = 2;
    internal const int Armor = 3;
    internal const int Shoes = 4;

    public int SlotType;
    public InventoryItem Item;
    [NonSerialized]
    public Rect Position;

    public override string ToString ()
    {
        return string.Format ("[InventorySlot: SlotType={0}, Position={1}]: Item={2}", SlotType, Position, Item);
    }
}
