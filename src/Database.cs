/*
 * Loads item templates and affix tables from two XML text resources into one static instance, then
 * builds randomized item copies from them and either spawns them in the world or gives them to the
 * current character. Init must run first, because it sets inst and Load fills every table, and the
 * static generators read inst and rand directly. Generation filters a template list by level, stat
 * and slot, copies the match, and rolls its numbers from level-indexed ranges using a scale. It
 * may then add a suffix and a prefix. Loot, premium keys and optimal shop items all go through
 * GetCustomItem or GetSupplyItem before being dropped or stored.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System;
public class Database
{
    /// <summary>
    /// Maps item level (1 to 5) to the armor value range for chest pieces; helm and shoes share
    /// ArmorRangeHeadShoes instead.
    /// </summary>
    private Dictionary<int,CustomVector> ArmorRangeChest;
    private Dictionary<int,CustomVector> ArmorRangeHeadShoes;
    private Dictionary<int,CustomVector> WeaponRangeDamage;
    /// <summary>
    /// Maps level to the required-stat range; GenerateOptimalItem also reads it in reverse to turn
    /// a stat value back into a level and scale.
    /// </summary>
    private Dictionary<int,CustomVector> ReqStatRange;
    /// <summary>
    /// Per-level mana cost ranges, read as Tap, Swipe and Charge when an Int weapon is generated.
    /// </summary>
    private Dictionary<int,ManaCostClass> ManaCost;
    /// <summary>
    /// Template lists; the generators pick from these and return new objects, so the templates
    /// themselves are not modified.
    /// </summary>
    private ListPlus<ItemGear> gearItems;
    private ListPlus<ItemPotions> potions;
    private ListPlus<InventoryItem> suppliesItems;
    /// <summary>
    /// Affix pools are filtered by item level at roll time; prefixes are split into weapon and
    /// armor pools, while suffixes are shared.
    /// </summary>
    private ListPlus<StuffBonus> Suffixes;
    private ListPlus<StuffBonus> PrefixesArmor;
    private ListPlus<StuffBonus> PrefixesWeapon;
    private static Database inst;
    /// <summary>
    /// Shared RNG for scale, armor split and affix rolls; other rolls in this class use
    /// UnityEngine.Random.
    /// </summary>
    private static System.Random rand;

    /// <summary>
    /// Bags are the only items refused here; every other item may be dropped.
    /// </summary>
    public static bool CanDropItem(InventoryItem item)
    {
        if(item is ItemSupplies && ((ItemSupplies)item).ItemType == SuppliesTypeEnum.Bag)
            return false;
        return true;
    }

    public static void Init ()
    {
        // inst must be assigned before Load runs, because ReadGearItems reads inst.ReqStatRange
        // while loading.
        inst = new Database();
        inst.Load();
    }

    private void Load()
    {
        rand = new System.Random();
        var itemsTextAsset = Resources.Load("Text/items", typeof(TextAsset)) as TextAsset;
        var bonusesTextAsset = Resources.Load("Text/bonuses", typeof(TextAsset)) as TextAsset;
        
        gearItems = new ListPlus<ItemGear>();
        // Every gear level in the XML must be a key in these tables, or the indexers in
        // ReadGearItems throw KeyNotFoundException.
        ArmorRangeChest = new Dictionary<int, CustomVector>();
        ArmorRangeChest.Add(1, new CustomVector(5, 10));
        ArmorRangeChest.Add(2, new CustomVector(10, 20));
        ArmorRangeChest.Add(3, new CustomVector(20, 35));
        ArmorRangeChest.Add(4, new CustomVector(35, 50));
        ArmorRangeChest.Add(5, new CustomVector(50, 70));
        ArmorRangeHeadShoes = new Dictionary<int, CustomVector>();
        ArmorRangeHeadShoes.Add(1, new CustomVector(3, 4));
        ArmorRangeHeadShoes.Add(2, new CustomVector(4, 7));
        ArmorRangeHeadShoes.Add(3, new CustomVector(7, 12));
        ArmorRangeHeadShoes.Add(4, new CustomVector(12, 15));
        ArmorRangeHeadShoes.Add(5, new CustomVector(15, 20));
        WeaponRangeDamage = new Dictionary<int, CustomVector>();
        WeaponRangeDamage.Add(1, new CustomVector(10, 20));
        WeaponRangeDamage.Add(2, new CustomVector(20, 35));
        WeaponRangeDamage.Add(3, new CustomVector(35, 50));
        WeaponRangeDamage.Add(4, new CustomVector(50, 70));
        WeaponRangeDamage.Add(5, new CustomVector(70, 100));
        ReqStatRange = new Dictionary<int, CustomVector>();
        ReqStatRange.Add(1, new CustomVector(5, 20));
        ReqStatRange.Add(2, new CustomVector(20, 35));
        ReqStatRange.Add(3, new CustomVector(35, 50));
        ReqStatRange.Add(4, new CustomVector(50, 65));
        ReqStatRange.Add(5, new CustomVector(65, 100));
        
        ManaCost = new Dictionary<int, ManaCostClass>();
        ManaCost.Add(1, new ManaCostClass(5, 10, 10, 15, 20, 30));
        ManaCost.Add(2, new ManaCostClass(20, 40, 40, 80, 90, 120));
        ManaCost.Add(3, new ManaCostClass(40, 80, 60, 120, 140, 210));
        ManaCost.Add(4, new ManaCostClass(60, 100, 120, 160, 200, 300));
        ManaCost.Add(5, new ManaCostClass(80, 120, 140, 200, 250, 350));


        XmlDocument itemsXml = new XmlDocument();
        itemsXml.LoadXml (itemsTextAsset.text);
        // These calls need ReqStatRange, so they must stay after the tables are filled. Helm and
        // shoes both use the head/shoes armor table.
        ReadGearItems (itemsXml["root"]["weapon"], InventorySlot.Weapon, WeaponRangeDamage);
        ReadGearItems (itemsXml["root"]["helm"], InventorySlot.Helm, ArmorRangeHeadShoes);
        ReadGearItems (itemsXml["root"]["chest"], InventorySlot.Armor, ArmorRangeChest);
        ReadGearItems (itemsXml["root"]["shoes"], InventorySlot.Shoes, ArmorRangeHeadShoes);

        potions = new ListPlus<ItemPotions>();
        ReadPotions(itemsXml["root"]["potions"]);

        suppliesItems = new ListPlus<InventoryItem>();
        ReadSuppliesItems(itemsXml["root"]["supplies"]);

        XmlDocument bonusXml = new XmlDocument();
        bonusXml.LoadXml (bonusesTextAsset.text);
        Suffixes = new ListPlus<StuffBonus>();
        PrefixesArmor = new ListPlus<StuffBonus>();
        PrefixesWeapon = new ListPlus<StuffBonus>();
        // Suffix and prefix names get different key prefixes, so their stored BaseName values stay
        // apart from each other and from plain item names.
        ReadBonuses(bonusXml["root"]["suffixes"], "suffix_", Suffixes);
        ReadBonuses(bonusXml["root"]["prefixes"]["armor"], "prefix_", PrefixesArmor);
        ReadBonuses(bonusXml["root"]["prefixes"]["weapon"], "prefix_", PrefixesWeapon);
    }

    private void ReadBonuses(XmlNode bonusNode, string keyPrefix, ListPlus<StuffBonus> target)
    {
        foreach (XmlNode item in bonusNode.ChildNodes)
        {
            var newBonus = new StuffBonus();
            // Enum names are parsed ignoring case; an unknown name, a missing attribute or a
            // non-numeric field throws and stops loading.
            newBonus.BonuseType = (BonuseType)Enum.Parse(typeof(BonuseType), item.Attributes["bonus"].Value, true);
            newBonus.Id = int.Parse(item.Attributes["id"].Value);
            newBonus.BaseName = keyPrefix + item.InnerText;
            newBonus.Level = int.Parse(item.Attributes["level"].Value);
            // The range is written as from-to; for example "3-7" becomes CustomVector(3, 7).
            var bounds = item.Attributes["range"].Value.Split(new char[] {'-'});
            newBonus.Range = new CustomVector(int.Parse(bounds[0]), int.Parse(bounds[1]));
            target.Add(newBonus);
        }
    }

    private void ReadSuppliesItems(XmlNode itemsNode)
    {
        foreach (XmlNode item in itemsNode.ChildNodes)
        {
            var newItem = new ItemSupplies();
            newItem.StuffId = int.Parse(item.Attributes["id"].Value);
            newItem.BaseName = item.InnerText;
            newItem.ItemType = (SuppliesTypeEnum)Enum.Parse(typeof(SuppliesTypeEnum), item.Attributes["type"].Value, true);

            suppliesItems.Add(newItem);
        }
    }

    /// <summary>
    /// Potion value is read with float.Parse, so its decimal format follows the current culture.
    /// </summary>
    private void ReadPotions(XmlNode itemsNode){
        foreach (XmlNode item in itemsNode.ChildNodes) {
            var newItem = new ItemPotions ();
            newItem.StuffId = int.Parse (item.Attributes ["id"].Value);
            newItem.Level = int.Parse (item.Attributes ["level"].Value);
            newItem.BaseName = item.InnerText;
            newItem.Bonuse = (BonuseType) Enum.Parse (typeof(BonuseType), item.Attributes ["bonus"].Value, true);
            newItem.Value = float.Parse (item.Attributes ["value"].Value);

            potions.Add (newItem);
        }
    }

    private void ReadGearItems(XmlNode itemsNode, int slot, Dictionary<int, CustomVector> range)
    {
        foreach (XmlNode item in itemsNode.ChildNodes)
        {
            var newItem = new ItemGear();
            newItem.StuffId = int.Parse(item.Attributes["id"].Value);
            newItem.Level = int.Parse(item.Attributes["level"].Value);
            newItem.BaseName = item.InnerText;
            // Range and required-stat range are looked up once per template by level, and
            // generated copies read them through the template.
            newItem.Range = range[newItem.Level];
            newItem.ReqStatRange = inst.ReqStatRange[newItem.Level];
            newItem.SlotType = slot;
            newItem.Stat = (StatsEnum)Enum.Parse(typeof(StatsEnum), item.Attributes["stat"].Value, true);

            gearItems.Add(newItem);
        }
    }

    /// <summary>
    /// Quality -1 gives each affix its own 30% chance. Quality 1 forces only the suffix, 2 or more
    /// forces both, and 0 adds none. Each affix added raises Quality by one.
    /// </summary>
    private void AddBonuses(ItemGear item, float scale, int quality)
    {
        //suffix
        if ((quality == -1 && rand.NextDouble() < 0.3) || quality > 0)
        {
            StuffBonus bonus = Suffixes.GetRandomValue(o => o.Level == item.Level);
            item.Parametres.Add(bonus.BonuseType, bonus.Range.GetValueInRange(scale));
            item.Quality ++;
            // The suffix name goes to the end of NameList and the prefix name to the front. For an
            // Int weapon the display order is prefix, element, base, suffix.
            item.NameList.Add(bonus.BaseName);
        }

        //prefix
        if ((quality == -1 && rand.NextDouble() < 0.3) || quality > 1)
        {
            StuffBonus bonus;
            if(item.IsWeapon)
                bonus = PrefixesWeapon.GetRandomValue(o => o.Level == item.Level);
            else
                bonus = PrefixesArmor.GetRandomValue(o => o.Level == item.Level);
            // The prefix merges with an existing value of the same bonus type, such as a suffix
            // already rolled for it, instead of adding a second entry.
            if(item.Parametres.ContainsKey(bonus.BonuseType))
                item.Parametres[bonus.BonuseType] += bonus.Range.GetValueInRange(scale);
            else
                item.Parametres.Add(bonus.BonuseType, bonus.Range.GetValueInRange(scale));
            item.Quality ++;
            item.NameList.Insert(0, bonus.BaseName);
        }

    }

    /// <summary>
    /// Stat Vit acts as a wildcard that matches any template stat, and slot -1 matches any slot;
    /// the level must match exactly.
    /// </summary>
    private static ItemGear GetCustomItem(int itemLevel, StatsEnum stat, int slot, float scale, int quality)
    {
        var item = inst.gearItems.GetRandomValue(o =>
                o.Level == itemLevel && ((stat == StatsEnum.Vit || o.Stat == stat) && (slot == -1 || o.SlotType == slot)));
        // A new ItemGear is built field by field, so the template's Parametres and NameList are
        // left untouched.
        ItemGear newItem = new ItemGear();
        newItem.Stat = item.Stat;
        newItem.StuffId = item.StuffId;
        newItem.Level = item.Level;
        newItem.BaseName = item.BaseName;
        newItem.SlotType = item.SlotType;
        newItem.NameList.Add (item.BaseName);

        //Weapon
        if (item.IsWeapon)
        {
            newItem.Parametres.Add(BonuseType.Damage, item.Range.GetValueInRange(scale));
            if (newItem.Stat == StatsEnum.Int)
            {
                // Random.Range with ints excludes the upper bound, so the pick covers element
                // values 0 to count-1.
                newItem.WeaponElement = (MagicWeaponElementEnum)UnityEngine.Random.Range(0, GUIPlus.GetEnumValues<MagicWeaponElementEnum>().Count());
                newItem.NameList.Insert(0, string.Format("element_{0}", newItem.WeaponElement.ToString().ToLower()));

                newItem.ManaCost = new float[3] {inst.ManaCost[newItem.Level].Tap.GetValueInRange(scale),
                    inst.ManaCost[newItem.Level].Swipe.GetValueInRange(scale),
                    inst.ManaCost[newItem.Level].Charge.GetValueInRange(scale)};
            }
        }
        else //Armor
        {
            // The rolled armor value is split between Defence and MageDefence. Str keeps 67-100%
            // as Defence, Agi 33-66% and Int 0-33%; any other stat leaves scaleArmor at 0, so
            // everything goes to MageDefence. Example: value 30, Str, roll 0.5 gives scaleArmor
            // 0.835, Defence 25.05 and MageDefence 4.95.
            float value = item.Range.GetValueInRange(scale);
            float scaleArmor = 0;
            if (item.Stat == StatsEnum.Str)
                scaleArmor = 1 - ((float)rand.NextDouble() * 0.33f);
            if (item.Stat == StatsEnum.Int)
                scaleArmor = ((float)rand.NextDouble() * 0.33f);
            if (item.Stat == StatsEnum.Agi)
                scaleArmor = 0.33f + ((float)rand.NextDouble() * 0.33f);
            newItem.Parametres.Add(BonuseType.Defence, value * scaleArmor);
            newItem.Parametres.Add(BonuseType.MageDefence, value * (1 - scaleArmor));
        }

        // The same scale drives damage or armor and the stat requirement, so a stronger roll also
        // demands more of the stat.
        newItem.ReqStat = item.ReqStatRange.GetValueInRange(scale);
        // Affixes come last so the prefix can be inserted in front of any element name already in
        // NameList.
        inst.AddBonuses(newItem, scale, quality);
        return newItem;
    }

    private static InventoryItem GetSupplyItem(int id)
    {
        // Matches by id and returns a fresh copy, so callers never hold the template object.
        var item = (ItemSupplies)inst.suppliesItems.GetRandomValue(o => o.StuffId == id);
        return new ItemSupplies()
        {
            StuffId = item.StuffId,
            BaseName = item.BaseName,
            ItemType = item.ItemType,
            Quality = item.Quality,
            Level = item.Level
        };
    }

    public static void DropItemById(int id, Vector3 position){
        var newItem = GetSupplyItem(id);
        DropItem(newItem, position, true);
    }

    /// <summary>
    /// A negative scale means roll one uniformly from [0, 1); quality -1 passes through to
    /// AddBonuses as random affixes.
    /// </summary>
    public static ItemGear GenerateItem(int itemLevel, StatsEnum stat, int slot, float scale = -1, int quality = -1)
    {
        float scaleVal = scale;
        if (scale < 0)
            scaleVal = (float)rand.NextDouble();
        return GetCustomItem(itemLevel, stat, slot, scaleVal, quality);
    }

    public static void DropItem(InventoryItem item, Vector3 position, bool exactPos = false)
    {
        // Unless exactPos is set, the drop is offset by up to 0.3 units on the ground plane.
        var shift =  Vector2.zero;
        if(!exactPos)
            shift = UnityEngine.Random.insideUnitCircle * 0.3f;
        DroppedItem.Init(item, position, new Vector3(shift.x, 0, shift.y));
    }
       
    /// <summary>
    /// Gives the supply item straight to the current character and saves at once.
    /// </summary>
    public static void PremiumKey(int id)
    {
        var supply = GetSupplyItem(id);
        CharacterManager.Current.Inventory.AddShopItem(supply);
        CharacterManager.SavePlayer(CharacterManager.CurrentCharacterId);
    }

    /// <summary>
    /// Picks the highest of the first three stats using strict greater-than, so ties keep the lower
    /// index and all-zero stats give Str.
    /// </summary>
    public static ItemGear GenerateOptimalItem(DropQualityEnum quality)
    {
        StatsEnum optStat = StatsEnum.Str;
        int bestStat = 0;
        for (int i = 0; i < 3; i++)
        {
            if (CharacterManager.Current.Stats[i] > bestStat)
            {
                optStat = (StatsEnum)i;
                bestStat = CharacterManager.Current.Stats[i];
            }
        }
        float scale = 0f;
        int itemLevel = 1;
        // Maps the best stat back to a level. A range containing it sets the level and scale; if
        // several contain it, the last one enumerated wins, and if none does, level 1 and scale 0
        // remain.
        foreach (var  range in inst.ReqStatRange)
        {
            if (range.Value.Contain(bestStat))
            {
                scale = range.Value.Progress(bestStat);
                itemLevel = range.Key;
            }
        }
        var item = GetCustomItem(itemLevel, optStat, -1, scale, DropQualityToQR(quality));
        CharacterManager.Current.Inventory.AddShopItem(item);
        CharacterManager.SavePlayer(CharacterManager.CurrentCharacterId);
        return item; 
    }

    public static void GenerateLootDropItems(DropQualityEnum quality, float dropRate, CustomVector levels, Vector3 position)
    {
        // Any quality other than None first has a 30% chance to drop one potion within the level
        // range.
        if (quality != DropQualityEnum.None)
            if (UnityEngine.Random.value < 0.3f)
            {
                var item = GetUsableItem(levels);
                DropItem(item, position);
            }

        // Overrides dropRate: Poor gives 0.2, above Poor gives 1.5, and Best gives 2.5 (checked
        // last, so it wins). Other qualities keep the caller's value.
        if(quality == DropQualityEnum.Poor)
            dropRate = 0.2f;

        if(quality > DropQualityEnum.Poor)
            dropRate = 1.5f;

        if(quality == DropQualityEnum.Best)
            dropRate = 2.5f;

        // Pass i drops an item with chance dropRate - i, so the expected count equals dropRate.
        // Example 2.5: passes 0 and 1 always drop and pass 2 drops half the time. A rate of 0.2
        // gives one 20% roll.
        for (int i = 0; i < (int)dropRate + 1; i++)
        {
            if(UnityEngine.Random.value < dropRate - i)
            {
                // Vit matches any stat and -1 matches any slot, and each item gets a fresh random
                // scale.
                var item = GetCustomItem((int)levels.GetRandomValue(), StatsEnum.Vit, -1, UnityEngine.Random.value, DropQualityToQR(quality));
                DropItem(item, position);
            }
        }
       
    }

    /// <summary>
    /// BonuseType.Scale is the wildcard that accepts any potion bonus; the level filter includes
    /// both ends of the range.
    /// </summary>
    public static ItemPotions GetUsableItem(CustomVector level, BonuseType type = BonuseType.Scale){
        var item = inst.potions.GetRandomValue (o => o.Level >= level.From && o.Level <= level.To && 
            (type == BonuseType.Scale || o.Bonuse == type));
        return new ItemPotions () {
            StuffId = item.StuffId,
            BaseName = item.BaseName,
            Bonuse = item.Bonuse,
            Quality = item.Quality,
            Level = item.Level,
            Value = item.Value
        };
    }

    /// <summary>
    /// Turns drop quality into an affix count: (value-1)/2 is truncated, and its fraction is the
    /// chance to round up. Value 4 gives 1.5, so 1, or 2 half the time. Value 0 gives -0.5, which
    /// truncates to 0, and the negative remainder never passes the roll.
    /// </summary>
    private static int DropQualityToQR(DropQualityEnum quality)
    {
        float qV = ((int)quality - 1);
        qV /= 2;
        int q = (int)qV;
        if (UnityEngine.Random.value < qV % 1f)
            q++;
        return q;
    }
	
}
