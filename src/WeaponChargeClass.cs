/*
 * Turns one touch gesture into a weapon attack. A caller gets an instance from Init when the
 * finger goes down, passes finger moves to Drag, calls Update every frame, and calls Release when
 * the finger lifts. Init returns null when a weapon is equipped and its cost is more than current
 * mana. Drag and Update add up drag distance and elapsed time and move Status to Charge, Ready or
 * Swipe. Release reads Status, the weapon's Stat and its element to pick a melee hit, a projectile
 * or an area splash, and takes the mana. The charge effect object is static, so every instance
 * shares it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WeaponChargeClass
{
	public Vector2 StartPosition;
	public Vector2 CurrentPosition;

	public float StartTime;
	/// <summary>
	/// Seconds added up by Update; Scale reads it, and Update resets it each second until a charge
	/// starts.
	/// </summary>
	float updateTimeSumm;
	/// <summary>
	/// Screen distance dragged since the last reset, measured in y-flipped coordinates.
	/// </summary>
	float swipeDistance;
	public WeaponChargeStatusEnum Status;

	/// <summary>
	/// Containers touched during the gesture. Each is stored once and used by a melee Release.
	/// </summary>
	List<Container> hittedContainers;

	public WeaponChargeClass(Vector2 pos)
	{
		StartPosition = ConvertPosition(pos);
		CurrentPosition = ConvertPosition(pos);
		StartTime = Time.realtimeSinceStartup;
		swipeDistance = 0;
		updateTimeSumm = 0;
		hittedContainers = new List<Container>();
	}

	/// <summary>
	/// Charge level from 0 to 1, reached after 2.5 seconds with no reset. For example, 1.25 seconds
	/// gives 0.5. Release uses it to scale the area attack.
	/// </summary>
	public float Scale {
		get {
			return Mathf.Clamp01(updateTimeSumm / 2.5f);
		}
	}

	/// <summary>
	/// Gives the mana cost for a swipe or entry check. With no weapon or a Str weapon it is the Str
	/// bonus, with Agi the Agi bonus, and with Int the weapon's first (tap) cost. Any other Stat
	/// costs 0.
	/// </summary>
	static float ManaCost(ItemGear weapon)
	{
		if (weapon == null) {
			return CharacterManager.Current.Bonuses[BonuseType.Str];
		}
			
		if (weapon.Stat == StatsEnum.Int) {
			return weapon.ManaCost[0];
		} else if (weapon.Stat == StatsEnum.Str)
			return CharacterManager.Current.Bonuses[BonuseType.Str];
		else if (weapon.Stat == StatsEnum.Agi)
			return CharacterManager.Current.Bonuses[BonuseType.Agi];
		return 0;
	}

	/// <summary>
	/// Only an equipped weapon is checked, so a bare-handed gesture always gets an instance.
	/// </summary>
	public static WeaponChargeClass Init(Vector2 pos)
	{
		var weap = CharacterManager.Current.Inventory.GetWeapon();
		if (weap != null) {
			
			if (ManaCost(weap) > CharacterManager.Current.Mana) {
				return null;
			}
		}
		return new WeaponChargeClass(pos);
	}

	public void Drag(Vector2 pos)
	{
		// Distance is summed along the whole path, so moving out and back still counts toward
		// leaving the charge window.
		swipeDistance += Vector2.Distance(CurrentPosition, ConvertPosition(pos));
		CurrentPosition = ConvertPosition(pos);
		// The ray uses the raw position, not the flipped one, because ScreenPointToRay expects
		// Unity's bottom-left origin. Only hits within 3 units count.
		Ray ray = Camera.main.ScreenPointToRay(pos);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 3)) {
			Container container = hit.collider.GetComponentInChildren<Container>();
			if (container != null && !hittedContainers.Contains(container)) {
				hittedContainers.Add(container);
			}
		}
	}

	public void Update()
	{
		updateTimeSumm += Time.deltaTime;
		if (Status < WeaponChargeStatusEnum.Release) {

			if (GameGUI.inst.help == HelpOptionsEnum.AttackCharge || GameGUI.inst.help == HelpOptionsEnum.none) {
				var weap = CharacterManager.Current.Inventory.GetWeapon();
				// Int weapons check the charge cost (index 2), the same cost the charge branch of
				// Release takes.
				bool notEnoughMana = weap != null && weap.Stat == StatsEnum.Int && weap.ManaCost[2] > CharacterManager.Current.Mana;
				if (updateTimeSumm > 1 && !notEnoughMana) {
					// The finger must stay still within 1% of screen width. For example, a
					// 1000-pixel-wide screen allows under 10 pixels.
					if (swipeDistance < Screen.width * 0.01f) {
						Status = WeaponChargeStatusEnum.Charge;
						// Only one charge effect exists at a time, so the old one is destroyed
						// before a new one is spawned.
						if (chargeEffect != null) {
							GameObject.Destroy(chargeEffect);
						}
						SpawnChargeEffect();
					}
					// Until a charge starts, the timer and drag distance reset every second. A charge
					// starts only if the finger stayed within 1% of screen width during one such second.
					updateTimeSumm = 0;
					swipeDistance = 0;
				}
			}
		}
		// This runs outside the Release check, so Status becomes Ready once Scale hits 1, unless a
		// tutorial step other than AttackCharge is active.
		if (Scale == 1) {
			if (GameGUI.inst.help == HelpOptionsEnum.AttackCharge || GameGUI.inst.help == HelpOptionsEnum.none) {
				Status = WeaponChargeStatusEnum.Ready;
			}
		}

		// This needs straight-line travel from the start point of more than 5% of screen width.
		// For example, that is 50 pixels on a 1000-pixel screen.
		if (Status == WeaponChargeStatusEnum.Tap && Vector2.Distance(StartPosition, CurrentPosition) > Screen.width * 0.05f) {
			Status = WeaponChargeStatusEnum.Swipe;
		}
		if (chargeEffect != null) {
			// The effect follows the finger. Flipping the stored position a second time gives back
			// the raw coordinates for the ray.
			chargeEffect.transform.position = Camera.main.ScreenToWorldPoint(CurrentPosition);
			Ray ray = Camera.main.ScreenPointToRay(ConvertPosition(CurrentPosition));
			chargeEffect.transform.forward = ray.direction;
		}
	}

	/// <summary>
	/// This is static, so a new gesture's effect replaces or destroys the one left by an earlier
	/// instance.
	/// </summary>
	static GameObject chargeEffect;

	void SpawnChargeEffect()
	{
		var weapon = CharacterManager.Current.Inventory.GetWeapon();
		string effectName = string.Empty;
		// Int weapons pick a prefab by element. Weapons of any other Stat, and no weapon, use the
		// shared melee and arrow prefab.
		if (weapon != null && weapon.Stat == StatsEnum.Int) {
			if (weapon.WeaponElement == MagicWeaponElementEnum.Frost) {
				effectName = "FrostChargePrefab";
			}

			if (weapon.WeaponElement == MagicWeaponElementEnum.Fire) {
				effectName = "FireChargePrefab";
			}

			if (weapon.WeaponElement == MagicWeaponElementEnum.Lighting) {
				effectName = "LightingChargePrefab";
			}
		} else {
			effectName = "MeleeAndArrowChargePrefab";
		}
		chargeEffect = GameObject.Instantiate(Loader.GetObject(effectName)) as GameObject;
	}

	public void Release(Vector2 pos)
	{
		// The charge visual is removed on every release, even when the cooldown below blocks the
		// attack.
		if (chargeEffect != null) {
			GameObject.Destroy(chargeEffect);
		}
		// This is a global cooldown in level time. The Tap, Swipe and other branches below set it
		// to 0.5, 1 and 1.5 seconds ahead.
		if (Time.timeSinceLevelLoad < GameGUI.inst.TimeToChargeReady) {
			return;
		}
		CurrentPosition = ConvertPosition(pos);
		var dmg = CharacterManager.Current.Bonuses[BonuseType.Damage];
		var weapon = CharacterManager.Current.Inventory.GetWeapon();

		// Range(0, 100) returns 0 to 99. With a Crit bonus of 10, values 0 to 10 pass, which is 11
		// chances in 100.
		if (UnityEngine.Random.Range(0, 100) <= CharacterManager.Current.Bonuses[BonuseType.Crit]) {
			dmg *= 2;
		}
		if (Status == WeaponChargeStatusEnum.Tap) {
			GameGUI.inst.TimeToChargeReady = Time.timeSinceLevelLoad + 0.5f;
			if (GameGUI.inst.help == HelpOptionsEnum.AttackTap) {
				GameGUI.inst.help = HelpOptionsEnum.AttackSwipe;
			} else if (GameGUI.inst.help != HelpOptionsEnum.none) {
				// While a different tutorial step is active, taps set the cooldown but do not
				// attack.
				return;
			}
		} else if (Status == WeaponChargeStatusEnum.Swipe) {
			GameGUI.inst.TimeToChargeReady = Time.timeSinceLevelLoad + 1f;
			// A swipe doubles damage on top of any crit, so a critical swipe deals four times the
			// Damage bonus.
			dmg *= 2;
			if (GameGUI.inst.help == HelpOptionsEnum.AttackSwipe) {
				GameGUI.inst.help = HelpOptionsEnum.AttackCharge;
			} else if (GameGUI.inst.help != HelpOptionsEnum.none) {
				return;
			}
		} else {
			GameGUI.inst.TimeToChargeReady = Time.timeSinceLevelLoad + 1.5f;
			if (GameGUI.inst.help == HelpOptionsEnum.AttackCharge) {
				GameGUI.inst.help = HelpOptionsEnum.none;
			}
		}

		if (weapon == null || weapon.Stat == StatsEnum.Str) {
			
			// Facing a closed wall blocks taps and swipes only; the charged area attack still goes
			// off.
			if (PlayerController.inst.CurrentPoint.Walls[(int)PlayerController.inst.currentDirection] == WallStatuEnum.Close) {
				if (Status == WeaponChargeStatusEnum.Tap || Status == WeaponChargeStatusEnum.Swipe) {
					return;
				}
				
			}
			string effectName = string.Empty;
			if (Status == WeaponChargeStatusEnum.Tap) {
				if (UnityEngine.Random.value > 0.5f) {
					effectName = "SwipeRight";
				} else {
					effectName = "SwipeLeft";
				}
			} else if (Status == WeaponChargeStatusEnum.Swipe) {
				effectName = "SwipeCombo";
				if (CharacterManager.Current.Mana >= ManaCost(weapon)) {
					CharacterManager.Current.Mana -= ManaCost(weapon);
				} else {
					GameGUI.inst.AddInfoText(L._("not_enough_mana"));
					return;
				}
			} else {
				effectName = "SwipeAoe";
				// The charge spends Mana times Scale. For example, Mana 50, Scale 1 and a Mana
				// bonus of 100 spend 50 and multiply damage by 1 + 4·50/100 = 3.
				var charge_according_mana = CharacterManager.Current.Mana * Scale;
				dmg *= 1 + 4 * charge_according_mana / CharacterManager.Current.Bonuses[BonuseType.Mana];
				CharacterManager.Current.Mana -= charge_according_mana;
				// The splash returns early, so the containers gathered by Drag are not used on a
				// charged melee attack.
				SkillSplash(effectName, dmg);
				return;
			}
			var eff = GameObject.Instantiate(Loader.GetObject(effectName)) as GameObject;
			eff.transform.position = Camera.main.transform.position;
			eff.transform.rotation = Camera.main.transform.rotation;
			GameObject.Destroy(eff, 2);
			Vector3 origin = Camera.main.transform.position;
			RaycastHit hit;
			// The sphere cast goes from the camera straight ahead, with radius 0.2 and reach 2.
			// Only the first collider hit can take damage.
			if (Physics.SphereCast(origin, 0.2f, Camera.main.transform.forward, out hit, 2)) {
				var mob = hit.collider.GetComponentInChildren<MobClass>();
				if (mob != null) {
					mob.TakeDamage(dmg, Vector2.zero);
					string effect = "MobsFlindersHitPrefab";
					if (mob.DamageEffect == TakeDamageEffectEnum.Blood) {
						effect = "MobsBloodHitPrefab";
					} 
					var go = GameObject.Instantiate(Loader.GetObject(effect)) as GameObject;
					if (mob.Controller != null) {
						go.transform.position = mob.Controller.AbstarctPosition;
					} else {
						go.transform.position = mob.collider.bounds.center;
					}
				}
				var cont = hit.collider.GetComponentInChildren<Container>();
				if (cont != null && !hittedContainers.Contains(cont)) {
					hittedContainers.Add(cont);
				}
			}
			// Containers collected while dragging are used along with the one hit here.
			foreach (var c in hittedContainers) {
				c.UseItem(true);
			}
		} else if (weapon.Stat == StatsEnum.Int) {
			// The tap, swipe and charge costs are ManaCost indices 0, 1 and 2, checked before
			// anything is spawned.
			if (Status == WeaponChargeStatusEnum.Tap) {
				if (weapon.ManaCost[0] > CharacterManager.Current.Mana) {
					GameGUI.inst.AddInfoText(L._("not_enough_mana"));
					return;
				}
				CharacterManager.Current.Mana -= weapon.ManaCost[0];
				if (weapon.WeaponElement == MagicWeaponElementEnum.Frost) {
					// Taps aim at the raw release position, so the shot flies toward where the
					// finger lifted.
					SkillShot(pos, "FrostBallPrefab", "FrostHitPrefab", 3, dmg);
				}
				
				if (weapon.WeaponElement == MagicWeaponElementEnum.Fire) {
					SkillShot(pos, "FireBallPrefab", "FireHitPrefab", 3, dmg);
				}
				
				if (weapon.WeaponElement == MagicWeaponElementEnum.Lighting) {
					SkillShot(pos, "LightingBallPrefab", "LightingHitPrefab", 3, dmg);
				}
			} else if (Status == WeaponChargeStatusEnum.Swipe) {
				if (weapon.ManaCost[1] > CharacterManager.Current.Mana) {
					GameGUI.inst.AddInfoText(L._("not_enough_mana"));
					return;
				}
				CharacterManager.Current.Mana -= weapon.ManaCost[1];
				// This projects a point one unit ahead of the camera onto the screen, so swipe
				// shots fly straight forward.
				Vector2 p = Camera.main.WorldToScreenPoint(Camera.main.transform.position + Camera.main.transform.forward);
				if (weapon.WeaponElement == MagicWeaponElementEnum.Frost) {
					SkillShot(p, "FrostSwapPrefab", "FrostHitPrefab", 3, dmg);
				}
				
				if (weapon.WeaponElement == MagicWeaponElementEnum.Fire) {
					SkillShot(p, "FireSwapPrefab", "FireHitPrefab", 3, dmg);
				}
				
				if (weapon.WeaponElement == MagicWeaponElementEnum.Lighting) {
					SkillShot(p, "LightingSwapPrefab", "LightingHitPrefab", 3, dmg);
				}
			} else {
				if (weapon.ManaCost[2] > CharacterManager.Current.Mana) {
					GameGUI.inst.AddInfoText(L._("not_enough_mana"));
					return;
				}
				CharacterManager.Current.Mana -= weapon.ManaCost[2];
				if (weapon.WeaponElement == MagicWeaponElementEnum.Frost) {
					SkillSplash("FrostAOEPrefab", dmg * 3);
				}
				
				if (weapon.WeaponElement == MagicWeaponElementEnum.Fire) {
					SkillSplash("FireAOEPrefab", dmg * 3);
				}
				
				if (weapon.WeaponElement == MagicWeaponElementEnum.Lighting) {
					SkillSplash("LightingAOEPrefab", dmg * 3);
				}
			}
		} else if (weapon.Stat == StatsEnum.Agi) {
			if (Status == WeaponChargeStatusEnum.Tap) {
				// Arrow taps cost no mana, fly at speed 5, and pass true for instantDestroy.
				SkillShot(pos, "ArrowPrefab", "ArrowHitPrefab", 5, dmg, true);
			} else if (Status == WeaponChargeStatusEnum.Swipe) {
				if (CharacterManager.Current.Mana >= ManaCost(weapon)) {
					CharacterManager.Current.Mana -= ManaCost(weapon);
				} else {
					GameGUI.inst.AddInfoText(L._("not_enough_mana"));
					return;
				}
				Vector2 p = Camera.main.WorldToScreenPoint(Camera.main.transform.position + Camera.main.transform.forward);

				SkillShot(p, "ArrowBigPrefab", "ArrowHitPrefab", 5, dmg, true);
			} else {
				// This uses the same mana-scaled damage formula as the melee charge.
				var charge_according_mana = CharacterManager.Current.Mana * Scale;
				dmg *= 1 + 4 * charge_according_mana / CharacterManager.Current.Bonuses[BonuseType.Mana];
				CharacterManager.Current.Mana -= charge_according_mana;
				SkillSplash("ArrowAOEPrefab", dmg);
			}
		} else {
			Debug.LogError("Wrong WeaponType");
		}
	}

	void SkillShot(Vector2 pos, string effectName, string hitEffectName, float speed, float damage, bool instantDestroy = false)
	{
		GameObject go = GameObject.Instantiate(Loader.GetObject(effectName)) as GameObject;
		Ray ray = Camera.main.ScreenPointToRay(pos);
		// The projectile starts 0.1 units below the camera, faces the camera's direction, and
		// moves along the tap ray at the given speed.
		go.transform.position = Camera.main.transform.position + Vector3.down * 0.1f;
		go.transform.rotation = Camera.main.transform.rotation;
		FlyAndDie.Init(go, damage, ray.direction.normalized * speed, 3, Loader.GetObject(hitEffectName) as GameObject, instantDestroy);
	}

	void SkillSplash(string effectName, float damage)
	{
		GameBehaviour.inst.ShakeCamera();
		var go = GameObject.Instantiate(Loader.GetObject(effectName)) as GameObject;
		go.transform.position = Camera.main.transform.position;
		go.transform.rotation = Camera.main.transform.rotation;
		var mobs = new List<MobClass>();

		// This casts one ray from the camera along each Direction value, up to 6 units. The first
		// collider on each ray is checked for a mob.
		foreach (Direction d in GUIPlus.GetEnumValues<Direction>()) {
			Ray r = new Ray(Camera.main.transform.position, DirectionConverter.Convert(d));
			// The drawn length, 2 times 3, matches the 6-unit cast. It stays visible for 10
			// seconds.
			Debug.DrawRay(r.origin, r.direction * 2 * 3, Color.cyan, 10);
			RaycastHit hit;
			if (Physics.Raycast(r, out hit, 6)) {
				var mob = hit.collider.GetComponentInChildren<MobClass>();
				if (mob != null) {
					mobs.Add(mob);
				}
			}
		}
		foreach (var mob in mobs) {
			mob.TakeDamage(damage, Vector2.zero);
			string effect = string.Empty;
			if (mob.DamageEffect == TakeDamageEffectEnum.Blood) {
				effect = "MobsBloodHitPrefab";
			} else if (mob.DamageEffect == TakeDamageEffectEnum.Flinder) {
				effect = "MobsFlindersHitPrefab";
			} else {
				// Mobs with any other damage effect still take the damage but get no hit prefab.
				continue;
			}
			var hitEffect = GameObject.Instantiate(Loader.GetObject(effect)) as GameObject;
			// Hit effects prefer the controller's position and fall back to the collider's centre.
			var hitPosition = mob.collider.bounds.center;
			if (mob.Controller != null) {
				hitPosition = mob.Controller.AbstarctPosition;
			}
			hitEffect.transform.position = hitPosition;
		}

	}

	/// <summary>
	/// This flips y to a top-left origin. For example, with a screen height of 1080, y = 100
	/// becomes 980. Applying it twice gives back the input.
	/// </summary>
	Vector2 ConvertPosition(Vector2 pos)
	{
		return new Vector2(pos.x, Screen.height - pos.y);
	}
}
