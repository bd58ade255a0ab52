/*
 * Holds the data of an equippable item: its slot type, the stat and minimum value needed to equip
 * it, its bonuses and its name parts. The constructor creates an empty Parametres and NameList, so
 * readers can look them up without null checks.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class ItemGear : InventoryItem
{
    public int SlotType;
    public StatsEnum Stat;
    public CustomVector Range;
    public CustomVector ReqStatRange;
    public Dictionary<BonuseType, float> Parametres;
    public float ReqStat;
    public MagicWeaponElementEnum WeaponElement;
    public List<string> NameList;
    public float[] ManaCost;

    public ItemGear()
    {
        Parametres = new Dictionary<BonuseType, float>();
        NameList = new List<string>();
    }

    public string Name
    {
        get
        {
            // Each name part is localized and the parts are joined with single spaces; an empty
            // NameList gives an empty string.
            return string.Join(" ", NameList.Select(o => L._(o)).ToArray());
        }
    }

    public override string ToString()
    {
        return string.Format("[ItemGear: Level: {0}, SlotType={1}, Stat{2}]", Level, SlotType, Stat);
    }
}
