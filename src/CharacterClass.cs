/*
 * Holds one hero's saved state and derives combat figures from it. CalcAll merges the four base
 * stats into the inventory's bonus totals and rebuilds Bonuses, which RaisePlayer, TakeDamage and
 * Update read for maxima, defence and regeneration. CalcAll must therefore run after loading and
 * after any stat, level or equipment change. Experience flows into RaiseLevel, damage flows into
 * Die, and Update turns a death into defeat after three seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterClass {
    public int ProgressLevel;
    public int Id;
    public string Name;
    public string IconName;

    public int Level;
    public float Exp;
    public float ExpForNextLevel;
    /// <summary>
    /// Four base stats at indexes 0 to 3. CalcAll adds each under the BonuseType with the same
    /// number, and RaiseStat caps each at 100.
    /// </summary>
    public int[] Stats;
    public int StatPoints;

    public Inventory Inventory;

    public int Icon;

    public float Mana;
    public float Health;

    public bool NeedRestartLevelProgress;
    public bool IsMale;
    public bool IsDead;

    public List<InventoryItem> UnusedItems;
    /// <summary>
    /// Not saved, so it is null after deserialization until CalcAll runs.
    /// </summary>
    [NonSerialized]
    public Dictionary<BonuseType, float> Bonuses;
    public Dictionary<int, int>[] Keys;

    public int seed;

    #region public
    /// <summary>
    /// Spends one free point, recalculates and saves at once. Any of the four stats at 70 or more
    /// requests its achievement, and does so again on every later raise.
    /// </summary>
    public void RaiseStat(int statEnum) {
        if (StatPoints>0 && Stats[statEnum] < 100) {
            StatPoints--;
            Stats[statEnum]++;
            CalcAll();
            CharacterManager.SavePlayer(Id);
            if(statEnum==1 && Stats[statEnum]>=70) {
                DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_STAT_1", true);
            }
            if (statEnum == 2 && Stats[statEnum] >= 70) {
                DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_STAT_2", true);
            }
            if (statEnum == 0 && Stats[statEnum] >= 70) {
                DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_STAT_0", true);
            }
            if (statEnum == 3 && Stats[statEnum] >= 70) {
                DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_STAT_3", true);
            }
        }
    }
    
    public void RestartLevelProgress() {
        RaisePlayer();
        // Walks an array copy so that destroying key items during the loop does not disturb the
        // enumeration.
        foreach(var slot in Inventory.items.ToArray()) {
            if (slot.Item != null && slot.Item is ItemSupplies) {
                var supplies = (ItemSupplies)slot.Item;
                if (supplies.ItemType == SuppliesTypeEnum.Key) {
                    Inventory.DestroyItem(supplies, true);
                }
            }
        }
    }
    
    public void AddStatPoins(int count) {
        StatPoints += count;
        CharacterManager.SavePlayer(Id);
        GameGUI.inst.AddStatsAnimation(count);
    }
    
    public void RaisePlayer() {
        IsDead = false;
        Mana = Bonuses[BonuseType.Mana];
        Health = Bonuses[BonuseType.Health];
    }
    
    public void ResetStats() {
        Stats = new int[] { 1, 1, 1, 1 };
        // Stats drop to 1 and the points come back as 14 plus 5 per level, e.g. 29 at level 3.
        StatPoints = 14 + Level * 5;
        CalcAll();
    }
    
    public void AddExp(float gainEexp) {
        GameGUI.inst.ExpTime = Time.timeSinceLevelLoad;
        Exp += gainEexp;
        if (Exp < ExpForNextLevel) {
            SoundManager.Instance.Play("expSound", 1f);
        }
        // RaiseLevel raises the threshold on each pass, so one large gain can grant several
        // levels.
        while (Exp > ExpForNextLevel) {
            Exp = Exp - ExpForNextLevel;
            RaiseLevel();
        }
    }

    public void TakeDamage(float damage, DamageTypeEnum damageType, Vector3 attackerPos) {
        if (IsDead)
            return;
        GameBehaviour.lastSave = Time.timeSinceLevelLoad - 30f;
        // Magic and physical damage lose 0.5% per point of MageDefence or Defence, clamped to
        // 0..1, then re-enter as Chaos, which is applied unreduced. Example: Defence 40 gives a
        // factor of 0.8, so 50 damage becomes 40; a defence of 200 or more blocks all of it.
        if (damageType == DamageTypeEnum.Magic) {
            TakeDamage(damage * Mathf.Clamp01(1f - Bonuses[BonuseType.MageDefence] * 0.005f), DamageTypeEnum.Chaos, attackerPos);
            return;
        }
        if (damageType == DamageTypeEnum.Physical) {
            TakeDamage(damage * Mathf.Clamp01(1f - Bonuses[BonuseType.Defence] * 0.005f), DamageTypeEnum.Chaos, attackerPos);
            return;
        }

        GameGUI.inst.PlayerTakeDamage(attackerPos);
        Health -= damage;
        if (Health <= 0f) {
            Die();
        }
    }

    void Die() {
        IsDead = true;
        Health = 0f;
        dieTime = Time.timeSinceLevelLoad;
        DalriVex.Center.SGAnalytics.NewDesignEvent(string.Format("Location:Die:{0}", ProgressLevel));
        SoundManager.Instance.Play(IsMale ? "male_die" : "female_die", Camera.main.transform.position, 1f);
    }

    public void RaiseLevel() {
        Level++;
        StatPoints += 5;
        // At level 2 this is 100 * e^0.38, about 146; at level 5 it is about 259.
        ExpForNextLevel = 100f * Mathf.Exp(Level * 0.19f);
        CalcAll();
        GameGUI.inst.ShowLvlUp(Level);
		var lvlAudio = Loader.GetObject<AudioClip>("lvl_up_sound");
        SoundManager.Play(lvlAudio, Camera.main.transform.position, 1f);
        DalriVex.Center.SGAnalytics.NewDesignEvent("Gained:Level:" + Level);

        if (Level == 5)  DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_LEVEL_5", true);
        if (Level == 10) DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_LEVEL_10", true);
        if (Level == 20) DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_LEVEL_20", true);
        if (Level == 30) DalriVex.Center.SGStoreGameServices.UnlockAchievement("ACHIEVEMENT_ID_LEVEL_30", true);
    }
    #endregion

    #region private;
    public void CalcAll() {
		StatsEnum weaponStat = StatsEnum.Str;
		Inventory.CalcBonuses();
		ItemGear weapon = Inventory.GetWeapon();
		if (weapon != null) {
			weaponStat = weapon.Stat;
		}
		Bonuses = new Dictionary<BonuseType, float>();
		Dictionary<BonuseType, float> bonuses = Inventory.bonuses;
		for (int j = 0; j < 4; j++) {
			BonuseType key = (BonuseType)j;
			if (bonuses.ContainsKey(key)) {
				bonuses[key] += Stats[j];
			}
			else {
				bonuses.Add(key, Stats[j]);
			}
		}
		Bonuses.Add(BonuseType.Damage, 0f);
		Bonuses.Add(BonuseType.Mana, 100f);
		Bonuses.Add(BonuseType.Health, 100f);
		Bonuses.Add(BonuseType.RegenMana, 100f);
		Bonuses.Add(BonuseType.RegenHealth, 100f);
		Bonuses.Add(BonuseType.Defence, 0f);
		Bonuses.Add(BonuseType.MageDefence, 0f);
		Bonuses.Add(BonuseType.Crit, 0f);
		// Damage comes only from the stat matching the weapon's Stat, at 1.5 per Str, 0.5 per Agi
		// or 1 per Int. Unarmed it is 5 + 1.5 * Str, so Str 10 gives 20.
		foreach (var keyValuePair in bonuses) {
			if (weapon != null) {
				if (keyValuePair.Key == BonuseType.Str && weaponStat == StatsEnum.Str) {
					Bonuses[BonuseType.Damage] += keyValuePair.Value * 1.5f;
				}
				if (keyValuePair.Key == BonuseType.Agi && weaponStat == StatsEnum.Agi) {
					Bonuses[BonuseType.Damage] += keyValuePair.Value * 0.5f;
				}
				if (keyValuePair.Key == BonuseType.Int && weaponStat == StatsEnum.Int) {
					Bonuses[BonuseType.Damage] += keyValuePair.Value * 1f;
				}
			}
			else {
				if (keyValuePair.Key == BonuseType.Str) {
					Bonuses[BonuseType.Damage] += 5f + keyValuePair.Value * 1.5f;
				}
			}
			if (keyValuePair.Key == BonuseType.Str) {
				Bonuses[BonuseType.Defence] += keyValuePair.Value * 0.2f;
			}
			if (keyValuePair.Key == BonuseType.Agi) {
				Bonuses[BonuseType.Crit] += keyValuePair.Value * 0.5f;
			}
			// Maxima also gain 10 per level: a Vit total of 5 at level 1 gives 100 + 25 + 10 = 135
			// health.
			if (keyValuePair.Key == BonuseType.Int) {
				Bonuses[BonuseType.Mana] += keyValuePair.Value * 5f + Level*10;
				Bonuses[BonuseType.RegenMana] += keyValuePair.Value * 0.5f;
				Bonuses[BonuseType.MageDefence] += keyValuePair.Value * 0.2f;
			}
			if (keyValuePair.Key == BonuseType.Vit) {
				Bonuses[BonuseType.Health] += keyValuePair.Value * 5f + Level*10;
				Bonuses[BonuseType.RegenHealth] += keyValuePair.Value * 0.5f;
			}
			// Every total is then added on top, including a derived key that the inventory already
			// supplies.
			if (!Bonuses.ContainsKey(keyValuePair.Key)) {
				Bonuses.Add(keyValuePair.Key, keyValuePair.Value);
			}
			else {
				Bonuses[keyValuePair.Key] += keyValuePair.Value;
			}
		}
		// Clamping keeps current values within maxima that may have just shrunk.
		Mana = Mathf.Clamp(Mana, 0f, Bonuses[BonuseType.Mana]);
		Health = Mathf.Clamp(Health, 0f, Bonuses[BonuseType.Health]);
	}

    float dieTime = 0;
    public void Update() {

        if (GameGUI.inst.GameStatus == GameStatusEnum.Defeat) {
            return;
        }

        // Defeat comes only after more than 3 seconds dead while the game is running; Die sets
        // dieTime for this check.
        if (IsDead && GameGUI.inst.GameStatus == GameStatusEnum.Game && Time.timeSinceLevelLoad > dieTime + 3f) {
			GameGUI.inst.GameStatus = GameStatusEnum.Defeat;
		}

        if (!IsDead && GameGUI.inst.help == 0) {
            // At 100 regen, mana regains 2% and health 0.5% of their maxima per second, so health
            // refills from empty in 200 seconds. Regeneration pauses while help is nonzero.
            Mana = Mathf.Clamp(Mana + Bonuses[BonuseType.Mana] * (Bonuses[BonuseType.RegenMana] / 100f) * (Time.deltaTime) * 0.02f, 0f, Bonuses[BonuseType.Mana]);
            Health = Mathf.Clamp(Health + Bonuses[BonuseType.Health] * (Bonuses[BonuseType.RegenHealth] / 100f) * (Time.deltaTime) * 0.005f, 0f, Bonuses[BonuseType.Health]);
        }
    }

    /// <summary>
    /// Both inventory changes end in CalcAll so that bonuses follow the new equipment.
    /// </summary>
    public void DropItem(InventoryItem item, bool destroy = false) {
        Inventory.DestroyItem(item, destroy);
        CalcAll();
    }

    public void TryEquipItem(InventorySlot touchSlot) {
        Inventory.TryEquipItem(touchSlot);
        CalcAll();
    }
    #endregion
}
