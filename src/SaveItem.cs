/*
 * Pairs an inventory item with its position, copied into a serializable Vector3S.
 */
using UnityEngine;
using System;

[Serializable]
public class SaveItem
{
	public InventoryItem Item;
	public Vector3S Position;
	public SaveItem(Vector3 pos, InventoryItem item)
	{
		Item = item;
		Position = new Vector3S(){ Value = pos };
	}
}
