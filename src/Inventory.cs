/*
 * Holds a character's bag and equipment slots and the rules for moving items between them. Init
 * builds 20 bag slots and 6 equip slots whose SlotType equals their index, so the InventorySlot
 * constants index equip directly. IsCanPlace is the central placement check; TryEquipItem uses it
 * and then swaps the item with whatever the target slot held. Equipment bonuses are not serialized
 * and stay unset after loading until CalcBonuses sums every equipped gear parameter.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class Inventory
{
    /// <summary>
    /// Bag slots; a null Item means the slot is empty, and list order decides which empty slot is
    /// filled first.
    /// </summary>
    public List<InventorySlot> items;
    public List<InventorySlot> equip;
    [NonSerialized]
    public Dictionary<BonuseType, float> bonuses;

    /// <summary>
    /// Leaves both lists null; use Init to get a usable inventory.
    /// </summary>
    public Inventory()
    {

    }

    public static Inventory Init()
    {
        Inventory inventory = new Inventory();
        inventory.items = new List<InventorySlot>();
        for (int i = 0; i < 20; i++)
        {
            inventory.items.Add(new InventorySlot());
        }
        inventory.equip = new List<InventorySlot>();
        for (int i = 0; i < 6; i++)
        {
            // SlotType equals the list index, which lets equip[gItem.SlotType] and
            // equip[InventorySlot.Weapon] find the right slot.
            inventory.equip.Add(new InventorySlot { SlotType = i });
        }
        return inventory;
    }

    public void CalcBonuses()
    {
        // Sums into a local dictionary and assigns it at the end, so bonuses is never seen
        // half-summed. Non-gear items held in hand slots are skipped.
        Dictionary<BonuseType, float> bonuses = new Dictionary<BonuseType, float>();

        foreach (var eq in equip)
        {
            if(!(eq.Item is ItemGear))
                continue;
            var item = eq.Item as ItemGear;
            foreach (var parametr in item.Parametres)
            {
                if(!bonuses.ContainsKey(parametr.Key))
                    bonuses.Add(parametr.Key, parametr.Value);
                else
                    bonuses[parametr.Key] += parametr.Value;
            }
        }

        this.bonuses = bonuses;
    }

    /// <summary>
    /// Checks bag slots only, not equipment.
    /// </summary>
    public bool IsHaveItem(int id)
    {
        foreach (var slot in items)
        {
            if(slot.Item == null)
                continue;
            if(slot.Item.StuffId == id)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Both hand slots count, so a potion or key held in either hand is found.
    /// </summary>
    public bool IsItemInHand(int id)
    {
        if(equip[InventorySlot.Weapon].Item != null && 
            equip[InventorySlot.Weapon].Item.StuffId == id)
            return true;
        if(equip[InventorySlot.ShodWeapon].Item != null && 
            equip[InventorySlot.ShodWeapon].Item.StuffId == id)
            return true;
        return false;
    }

    /// <summary>
    /// The Weapon slot is preferred; ShodWeapon is checked only when the first holds no weapon.
    /// </summary>
    public ItemGear GetWeapon(){
        if(equip[InventorySlot.Weapon].Item != null && 
            equip[InventorySlot.Weapon].Item.IsWeapon)
            return (equip[InventorySlot.Weapon].Item as ItemGear);
        if(equip[InventorySlot.ShodWeapon].Item != null && 
            equip[InventorySlot.ShodWeapon].Item.IsWeapon)
            return (equip[InventorySlot.ShodWeapon].Item as ItemGear);
        return null;
    }

    /// <summary>
    /// Clears only the first bag slot whose StuffId matches; equipped items are left alone.
    /// </summary>
    public void DestroyItem(int id){
        foreach (var slot in items)
        {
            if(slot.Item == null)
                continue;
            if(slot.Item.StuffId == id)
            {
                slot.Item = null;
                return;
            }
        }
    }

    /// <summary>
    /// Finds the item by reference, bag first and then equipment. When destroy is false it is
    /// respawned ahead of the player with a small random offset; either way a message is shown.
    /// </summary>
    public void DestroyItem(InventoryItem item, bool destroy = false){
        for (int i = 0; i < items.Count; i++)
        {
            if(items[i].Item != null && items[i].Item == item)
            {
                items[i].Item = null;
                if(!destroy){
                    var shift = UnityEngine.Random.insideUnitCircle * 0.3f;
                    DroppedItem.Init(item, GameBehaviour.inst.player.transform.position, GameBehaviour.inst.player.transform.forward + new Vector3(shift.x, 0, shift.y));
                }
                GameGUI.inst.AddInfoText(L._(destroy ? "item_destroed":"item_dropped"));
                return;
            }
        }
        for (int i = 0; i < equip.Count; i++)
        {
            if(equip[i].Item != null && (equip[i].Item == item))
            {
                equip[i].Item = null;
                if(!destroy){
                    var shift = UnityEngine.Random.insideUnitCircle * 0.3f;
                    DroppedItem.Init(item, GameBehaviour.inst.player.transform.position, GameBehaviour.inst.player.transform.forward + new Vector3(shift.x, 0, shift.y));
                }
                GameGUI.inst.AddInfoText(L._(destroy ? "item_destroed":"item_dropped"));
                return;
            }
        }
    }

    public bool IsCanPlace(InventorySlot slot, InventoryItem item)
    {
        if (equip.Contains(slot) && item != null)
        {
            if(item is ItemGear)
            {
                var gItem = item as ItemGear;
                // Every gear piece, weapon or not, needs the character's matching stat to reach
                // ReqStat before it can be equipped.
                if (CharacterManager.Current.Stats[(int)gItem.Stat] < gItem.ReqStat)
                    return false;
                if (!item.IsWeapon)
                    return gItem.SlotType == slot.SlotType;

                //TwoSlot Item
                if (slot.SlotType != InventorySlot.Weapon &&
                    slot.SlotType != InventorySlot.ShodWeapon)
                    return false;
                // A weapon fits a hand only if the other hand is empty, holds this same item, or
                // holds a non-weapon, so at most one weapon is equipped.
                if (slot.SlotType == InventorySlot.Weapon &&
                    equip[InventorySlot.ShodWeapon].Item != null &&
                    equip[InventorySlot.ShodWeapon].Item != item &&
                    equip[InventorySlot.ShodWeapon].Item.IsWeapon)
                    return false;

                if (slot.SlotType == InventorySlot.ShodWeapon &&
                    equip[InventorySlot.Weapon].Item != null &&
                    equip[InventorySlot.Weapon].Item != item &&
                    equip[InventorySlot.Weapon].Item.IsWeapon)
                    return false;
                return true;
            }
            else
            {
                // Non-gear items go only into the two hand slots, and only if they are potions or
                // have StuffId 0.
                return (slot.SlotType == InventorySlot.Weapon || slot.SlotType == InventorySlot.ShodWeapon) &&
                         (item is ItemPotions || item.StuffId == 0);
            }
        }

        // Bag slots accept any item, including null; a slot in neither list is refused.
        if (items.Contains(slot))
            return true;
            
        return false;
    }

    public InventorySlot GetFreeSlot()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].Item == null)
            {
                return items[i];
            }
        }
        return null;
    }
        
    /// <summary>
    /// When the bag is full, the item goes to the character's UnusedItems stash instead.
    /// </summary>
    public void AddShopItem(InventoryItem item)
    {
        if (!PlaceNewItem(item))
        {
            CharacterManager.Current.UnusedItems.Add(item);
            if(GameGUI.inst != null)
                GameGUI.inst.AddInfoText(item, "placed_in_stash");
        }
    }

    /// <summary>
    /// Fills the first empty bag slot and returns false only if all bag slots are taken.
    /// </summary>
    public bool PlaceNewItem(InventoryItem item)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].Item == null)
            {
                items[i].Item = item;
                if(GameGUI.inst != null)
                    GameGUI.inst.AddInfoText(item, "item_added");

                SoundManager.Instance.Play("take_item_sound",1);

                return true;
            }
        }
        return false;
    }

    public bool IsHaveEmptySlot()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].Item == null)
                return true;
        }
        return false;
    }

    /// <summary>
    /// touchSlot.Item must be non-null. Each branch swaps, so the target slot's old item, possibly
    /// null, moves back into touchSlot.
    /// </summary>
    public void TryEquipItem(InventorySlot touchSlot)
    {
        if (touchSlot.Item.IsWeapon)
        {
            InventorySlot slot = null;
            // The Weapon hand is tried first, then the other hand.
            if (IsCanPlace(equip[InventorySlot.Weapon], touchSlot.Item))
                slot = equip[InventorySlot.Weapon];
            else if (IsCanPlace(equip[InventorySlot.ShodWeapon], touchSlot.Item))
                slot = equip[InventorySlot.ShodWeapon];

            if (slot != null)
            {
                InventoryItem backUp = slot.Item;
                slot.Item = touchSlot.Item;
                GameGUI.inst.AddInfoText(slot.Item, "item_equiped");
                touchSlot.Item = backUp;
                SoundManager.Instance.Play("dress_up",1);
            }
        }
        else if (touchSlot.Item is ItemGear)
        {
            var gItem = touchSlot.Item as ItemGear;
            var slot = equip[gItem.SlotType];
            if (IsCanPlace(slot, gItem))
            {
                InventoryItem backUp = slot.Item;
                slot.Item = touchSlot.Item;
                GameGUI.inst.AddInfoText(slot.Item, "item_equiped");
                touchSlot.Item = backUp;
                SoundManager.Instance.Play("dress_up",1);
            }
        }
        else
        {
            InventorySlot slot = null;
            // Non-gear items go to the ShodWeapon hand unless a weapon is there, in which case the
            // Weapon hand is tried.
            if(equip[InventorySlot.ShodWeapon].Item == null || 
                !equip[InventorySlot.ShodWeapon].Item.IsWeapon)
                slot = equip[InventorySlot.ShodWeapon];
            else
                slot = equip[InventorySlot.Weapon];

            if (IsCanPlace(slot, touchSlot.Item))
            {
                InventoryItem backUp = slot.Item;
                slot.Item = touchSlot.Item;
                GameGUI.inst.AddInfoText(slot.Item, "take_in_hand");
                touchSlot.Item = backUp;
                SoundManager.Instance.Play("dress_up",1);
            }
        }
    }

    public bool IsSlotInEquip(InventorySlot slot)
    {
        return equip.Contains(slot);
    }

    /// <summary>
    /// The slot must hold an ItemPotions or the cast throws. A dead character uses nothing.
    /// </summary>
    public void UseItem(InventorySlot slot)
    {
        if(CharacterManager.Current.IsDead)
            return;
            
        var item = (ItemPotions)slot.Item;
        if (item.Bonuse == BonuseType.Health)
        {
            CharacterManager.Current.Health += item.Value;
        }
        if (item.Bonuse == BonuseType.Mana)
        {
            CharacterManager.Current.Mana += item.Value;
        }
        GameGUI.inst.AddInfoText(slot.Item, "item_used");
        SoundManager.Instance.Play("potion_use",1);
        slot.Item = null;
        // After a potion is used from a hand slot, the first bag item with the same StuffId is
        // moved in to refill it.
        if (IsSlotInEquip(slot))
        {
            foreach (var bagSlot in items)
            {
                if(bagSlot.Item == null)
                    continue;
                if(bagSlot.Item.StuffId == item.StuffId)
                {
                    slot.Item = bagSlot.Item;
                    bagSlot.Item = null;
                    return;
                }
            }
        }
    }

}
