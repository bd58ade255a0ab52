/*
 * Base serializable item record shared by gear, potions and supplies; IsWeapon is true only for
 * gear with the Weapon slot type.
 */
using System;

[Serializable]
public class InventoryItem
{
	public int StuffId;
	public int Level;
	public int Quality;
	public string BaseName;

	public InventoryItem()
	{
		
	}

	public bool IsWeapon { 
		get
		{ 
			return this is ItemGear && ((ItemGear)this).SlotType == InventorySlot.Weapon;
		}
        }

	public override string ToString ()
	{
		return string.Format ("[InventoryItem: StuffId={0}, IsWeapon={1}]", StuffId, IsWeapon);
	}
}
