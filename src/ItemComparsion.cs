/*
 * Draws an inventory item panel with the action buttons under it, and Draw returns true when the
 * panel should close. One constructor takes the shown item and, optionally, an equipped item.
 * DrawItem compares their Parametres dictionaries bonus by bonus. The other constructor sets
 * ShowInfoOnly and leaves those fields unset, so only the icon and base name are drawn. Draw must
 * be called from OnGUI on every event. It lays out the content and then ComparsionButtons, and on
 * Repaint it caches the laid-out rect that sizes and slides the group on later calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ItemComparsion
{
	public InventorySlot Slot;
	/// <summary>
	/// When true, Draw shows only the icon and name, and ComparsionButtons hides the equip button;
	/// the slot-only constructor sets it.
	/// </summary>
	public bool ShowInfoOnly;

	/// <summary>
	/// Bonuses of the shown item. The slot-only constructor leaves this null, which is why DrawItem
	/// runs only when ShowInfoOnly is false.
	/// </summary>
	private Dictionary<BonuseType, float> first;
	/// <summary>
	/// Bonuses of the equipped item to compare against. It stays empty when no distinct equipped
	/// item was given, so every bonus of the shown item is drawn without a difference.
	/// </summary>
	private Dictionary<BonuseType, float> second;
	private ItemGear item;


	/// <summary>
	/// Panel width from the last Draw call; column widths in DrawItem and DrawParameter are
	/// fractions of it.
	/// </summary>
	private float width;

	/// <summary>
	/// Rect of the whole layout as measured on the last Repaint; its height also drives the slide
	/// offset in Draw.
	/// </summary>
	private Rect position;

	public ItemComparsion(InventorySlot inventorySlot, ItemGear main, ItemGear equipped = null)
	{
		Slot = inventorySlot;
		item = main;
		first = main.Parametres;
		second = new Dictionary<BonuseType, float>();
		// Passing the same instance as both main and equipped is treated like passing null, so
		// second stays empty.
		if (equipped != null && main != equipped)
		{
			second = equipped.Parametres;
		}
	}

	public ItemComparsion(InventorySlot inventorySlot)
	{
		ShowInfoOnly = true;
		Slot = inventorySlot;
	}

	public bool Draw(float h, float w, float slide)
	{
		// Returning true asks the caller to close the panel when there is nothing to show.
		if (Slot == null || Slot.Item == null)
		{
			return true;
		}

		width = w;

		// The group is shifted up by (1 - slide) panel heights. With slide 1 it sits at y 0; with
		// slide 0.5 and a 400 pixel panel it sits at y -200. Moving slide from 0 to 1 therefore
		// slides the panel in from above.
		GUI.BeginGroup(new Rect(0, position.height * (slide - 1), position.width, position.height));
		GUILayout.BeginHorizontal();
		// Padding of ten percent of screen width on both sides of the vertical column.
		GUILayout.Space(Screen.width * 0.1f);
		GUILayout.BeginVertical();

		if (ShowInfoOnly)
		{
			GUILayout.FlexibleSpace();
			GUI.DrawTexture(GUILayoutUtility.GetRect(width * 0.2f, width * 0.2f), Loader.GetItemIcon(Slot.Item.StuffId));
			GUILayout.Label(L._(Slot.Item.BaseName));
			GUILayout.FlexibleSpace();
		}
		else
		{
			GUILayout.FlexibleSpace();
			DrawItem();
			GUILayout.FlexibleSpace();
		}

		// Buttons are 5% of screen height tall; their result is held until the layout groups are
		// closed.
		var result = ComparsionButtons(Screen.height * 0.05f);

		GUILayout.EndVertical();
		GUILayout.Space(Screen.width * 0.1f);
		GUILayout.EndHorizontal();

		// GetLastRect gives the horizontal group just closed. Only Repaint has real layout values,
		// so the cached position is updated on that event only.
		var desiredPos = GUILayoutUtility.GetLastRect();
		if (Event.current.type == EventType.Repaint)
		{
			position = desiredPos;
		}

		GUI.EndGroup();

		return result;
	}

	/// <summary>
	/// Draws one row of buttons and a divider below it, returning true if any button was pressed
	/// this event. Items outside the equipment slots get Equip (gear only, not in info mode) and
	/// Destroy (when Database allows dropping). Equipped items get Unequip, and Back is always
	/// shown.
	/// </summary>
	private bool ComparsionButtons(float buttonsHeight)
	{
		var character = CharacterManager.Current;
		var toClose = false;
		GUILayout.BeginHorizontal();

		if (!character.Inventory.IsSlotInEquip(Slot)){
			if (!ShowInfoOnly && Slot.Item is ItemGear)
			{
				var ig = Slot.Item as ItemGear;
				// Equip is greyed out during cinematics or when the character's value for the
				// item's required stat is below ReqStat; for example, a stat of 8 against a
				// ReqStat of 10 disables it.
				GUI.enabled = !GameGUI.inst.IsCinematic && character.Bonuses[(BonuseType)ig.Stat] >= ig.ReqStat;
				GUILayout.Space(buttonsHeight * 0.2f);
				if (GUIPlus.Button(L._("item_equip"), GUILayout.Height(buttonsHeight)))
				{
					character.Inventory.TryEquipItem(Slot);
					// Stats are recalculated right after equipping so the totals include the new
					// gear.
					character.CalcAll();
					toClose = true;
				}
				// For the remaining buttons, GUI.enabled depends only on the cinematic flag, not
				// on the stat check.
				GUI.enabled = !GameGUI.inst.IsCinematic;
			}
			if (Database.CanDropItem(Slot.Item))
			{
				GUILayout.Space(buttonsHeight * 0.2f);
				if (GUIPlus.Button(L._("item_destroy"), GUILayout.Height(buttonsHeight)))
				{
					character.DropItem(Slot.Item, true);
					toClose = true;
				}
			}
		}
		else
		{
			GUILayout.Space(buttonsHeight * 0.2f);
			if (GUIPlus.Button(L._("item_un_equip"), GUILayout.Height(buttonsHeight)))
			{
				// Unequipping moves the item into a free inventory slot. With no free slot nothing
				// moves, but the panel still closes.
				var freeSlot = character.Inventory.GetFreeSlot();
				if (freeSlot != null)
				{
					freeSlot.Item = Slot.Item;
					Slot.Item = null;
					character.CalcAll();
				}
				toClose = true;
			}
		}

		GUILayout.Space(buttonsHeight * 0.2f);
		if (GUIPlus.Button(L._("back"), GUILayout.Height(buttonsHeight)))
		{
			toClose = true;
		}

		GUILayout.EndHorizontal();

		// An empty fixed-height row reserves Screen.width / 20 pixels, so its rect can be fetched
		// and the divider texture stretched over it.
		GUILayout.BeginHorizontal(GUILayout.Height(Screen.width / 20f));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		var separatorRect = GUILayoutUtility.GetLastRect();
		var separator = Loader.GetTexture("dividing_line");
		GUI.DrawTexture(separatorRect, separator);
		return toClose;
	}

	/// <summary>
	/// Draws the shown item's icon, its localized name and one row per bonus in BonuseType enum
	/// order. A bonus missing from both items is skipped. Afterwards it adds a red requirement line
	/// when the character does not meet ReqStat.
	/// </summary>
	private void DrawItem()
	{

		GUI.DrawTexture(GUILayoutUtility.GetRect(width * 0.2f, width * 0.2f), Loader.GetItemIcon(item.StuffId));

		GUILayout.Label(item.Name);

		foreach (BonuseType p in GUIPlus.GetEnumValues<BonuseType>())
		{
			if (!first.ContainsKey(p) && !second.ContainsKey(p))
			{
				
			}
			else if (!first.ContainsKey(p))
			{
				// Bonus only on the equipped item: shows 0 with a red loss, so an equipped value
				// of 5 gives " - 5".
				DrawParameter(p, 0, -second[p], Color.red);
			}
			else if (!second.ContainsKey(p))
			{
				DrawParameter(p, first[p]);
			}
			else if (first[p] < second[p])
			{
				// Example: shown 3 against equipped 7 gives a value of 3 and a red " - 4". The
				// reverse case below shows 7 with a green "+ 4".
				DrawParameter(p, first[p], first[p] - second[p], Color.red);
			}
			else if (first[p] > second[p])
			{
				DrawParameter(p, first[p], first[p] - second[p], Color.green);
			}
			else
			{
				DrawParameter(p, first[p]);
			}
		}
		GUILayout.Space(10f);
		// Same stat check as the Equip button. Afterwards GUI.color is set back to white, not to
		// its earlier value.
		if (CharacterManager.Current.Bonuses[(BonuseType)item.Stat] < item.ReqStat)
		{
			GUI.color = Color.red;
			GUILayout.BeginHorizontal();

			GUILayout.Label(string.Format("{0} {1:0}", L._("req_stat"), L._("stat__" + (int)item.Stat)), GUILayout.Width(width * 0.4f));
			GUILayout.Label(item.ReqStat.ToString("0"), GUILayout.Width(width * 0.4f));

			GUILayout.EndHorizontal();
			GUI.color = Color.white;
		}
	}

    private string BonuseTypeName(BonuseType p)
    {
        // The localisation key is "bonus_" followed by the enum member name in lower case.
        return L._("bonus_" + p.ToString().ToLower());
    }

	/// <summary>
	/// Row without a difference: the name and value columns each take 40% of the width.
	/// </summary>
	private void DrawParameter(BonuseType p, float value)
	{
	    GUILayout.BeginHorizontal();

	    GUILayout.Label(BonuseTypeName(p), GUILayout.Width(width * 0.4f));
	    GUILayout.Label(value.ToString("0"), GUILayout.Width(width * 0.4f));

	    GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Row with a coloured difference, where value and difference split the 40% a plain row gives
	/// to the value, so columns line up. The "0" format rounds to whole numbers, so 2.6 shows as 3.
	/// A zero difference prints "0" in the given colour.
	/// </summary>
	private void DrawParameter(BonuseType p, float value,float difference, Color color)
	{
		var style = new GUIStyle("label");
		style.normal.textColor = color;
		var sValue = "0";
		if (difference < 0)
		{
			// The sign is literal text in the format string, so the absolute value is what gets
			// formatted.
			sValue = (-difference).ToString(" - 0");
		}
		if (difference > 0)
		{
			sValue = difference.ToString("+ 0");
		}
		GUILayout.BeginHorizontal();

		GUILayout.Label(BonuseTypeName(p), GUILayout.Width(width * 0.4f));
		GUILayout.Label(value.ToString("0"), GUILayout.Width(width * 0.2f));
		GUILayout.Label(sValue, style, GUILayout.Width(width * 0.2f));


		GUILayout.EndHorizontal();
	}
}
