/*
 * Holds a mob's combat stats and sounds and runs its gameplay, while the MobController on the same
 * object moves and animates it. Update plays an idle sound at random intervals. It starts an
 * attack when the player is close and in line of sight and the cooldown has passed, and the
 * controller later calls back to apply the damage. When TakeDamage brings Health to zero or below,
 * Die plays a sound, drops items and experience, and starts the controller's death.
 */
using UnityEngine;
using DalriVex.Center;

public class MobClass : MonoBehaviour
{
	public DropQualityEnum DropQuality;
	public float DropRate;
	public int[] FixedItems;
	public float Damage = 10;
	public float AttackCooldown = 3;
	public DamageTypeEnum DamageType;
	public TakeDamageEffectEnum DamageEffect;
	public bool RangeAttack;
	public float MaxHealth;
	public float Exp;
	public float Health;
	[HideInInspector]
	public MobController Controller;
	public AudioClip AttackSound;
	public AudioClip DeathSound;
	public AudioClip IdleSound;
	public AudioClip TakeHitSound;
	float prevAttack;
	float nextIdleTime;
	
	void SetNextIdleTime()
	{
		// The next idle sound comes 10 to 30 seconds from now.
		nextIdleTime = Time.timeSinceLevelLoad + Random.value*20 + 10;
	}
	
	protected virtual void Start()
	{
		Controller = gameObject.GetComponent<MobController>();
		// The body is made kinematic and gravity is turned off, so physics never moves the mob;
		// the controller moves it by setting the position.
		if (rigidbody == null)
		{
			gameObject.AddComponent<Rigidbody>();
		}
		rigidbody.useGravity = false;
		rigidbody.isKinematic = true;
		// Starting the cooldown at spawn makes the first attack wait AttackCooldown seconds.
		prevAttack = Time.timeSinceLevelLoad;
		SetNextIdleTime();
	}
	
	public virtual void TakeDamage(float damage,Vector2 pos)
	{
		// A hit after the one that killed the mob in the same frame does nothing.
		if (Health <= 0)
		{
			return;
		}
		if (TakeHitSound != null)
		{
			SoundManager.Play(TakeHitSound,transform.position,1);
		}
		// The health bar receives the damage before Health is lowered.
		GameGUI.inst.SetNewHealthBar(this,damage,pos);
		Health -= damage;
		Controller.TakeDamage();
		if (Health <= 0)
		{
			Die();
		}
	}
	
	public virtual void Die()
	{
		if (DeathSound != null)
		{
			SoundManager.Play(DeathSound,transform.position,1);
		}
		DropItems();
		Controller.Die();
		// The body stays for ten seconds while the controller's death animation plays. This
		// component is removed at the end of the frame, so its Update and attacks stop.
		Destroy(gameObject,10);
		
        Destroy(this);

        SGStoreGameServices.IncrementAchievementProgress("ACHIEVEMENT_ID_1", 1, 10);
        SGStoreGameServices.IncrementAchievementProgress("ACHIEVEMENT_ID_2", 1, 100);
        SGStoreGameServices.IncrementAchievementProgress("ACHIEVEMENT_ID_3", 1, 1000);
	}
	
	Vector3 NormalizeScreenCoords(Vector3 coords)
	{
		bool b;
		return NormalizeScreenCoords(coords,out b); 
	}
	
	/// <summary>
	/// Uses the same edge mapping as GUIPlus.NormalizeScreenCoords, but the flag is set true for
	/// points behind the camera or points that were clamped.
	/// </summary>
	Vector3 NormalizeScreenCoords(Vector3 coords, out bool normalized)
	{
		Vector3 result = coords;
		normalized = false;
		if (coords.z < 0)
		{
			normalized = true;
			if (coords.x > Screen.width/2f)
			{
				result.x = 8;
			}
			if (coords.y > Screen.height/2f)
			{
				result.y = 8;
			}
			if (coords.x < Screen.width/2f)
			{
				result.x = Screen.width - 8;
			}
			if (coords.y < Screen.height/2f)
			{
				result.y = Screen.height - 8;
			}
		}
		else
		{
			if (result.x > Screen.width)
			{
				result.x = Screen.width - 8;
				normalized =  true;
			}
			if (result.y > Screen.height)
			{
				result.y = Screen.height - 8;
				normalized =  true;
			}
			if (result.y < 0)
			{
				result.y = 8;
				normalized = true;
			}
			if (result.x < 0)
			{
				result.x = 8;
				normalized = true;
			}
		}
		return result;
	}

	protected virtual void Update()
	{
		if (Time.timeSinceLevelLoad > nextIdleTime)
		{
			if (IdleSound != null)
			{
				SoundManager.Play(IdleSound,transform.position,1);
			}
			SetNextIdleTime();
		}
		// The second if is the body of the first, so every check must pass. The raycast must hit
		// no collider within 2.4 units of the mob along the line to the player.
		if (!CharacterManager.Current.IsDead && !SGPromo.IsShowingBanner && Time.timeSinceLevelLoad > prevAttack + AttackCooldown)
		if (Vector3.Distance(GameBehaviour.inst.player.transform.position,Controller.AbstarctPosition) <= 2.4f && Controller.Idle)
		{
			if (!Physics.Raycast(Controller.AbstarctPosition, (GameBehaviour.inst.player.transform.position - Controller.AbstarctPosition).normalized, 2.4f))
			{
				prevAttack = Time.timeSinceLevelLoad;
				Attack();
			}
		}
	}
	
	public virtual void Attack()
	{
		if (AttackSound != null)
		{
			SoundManager.Play(AttackSound,transform.position,1);
		}
		Controller.StartAttack(()=>{
            // Damage scales with the player's progress level: level 5 gives 0.67 + 0.35 = 1.02, so
            // 10 damage becomes 10.2.
            float lvlMod = 0.67f + 0.07f * CharacterManager.Current.ProgressLevel;
            CharacterManager.Current.TakeDamage(Damage * lvlMod,DamageType,transform.position);
		});
	}
	
	public virtual void DropItems()
	{
		// Per-world key counters start at zero, as a chest's Open makes them.
		if (CharacterManager.Current.Keys[GameInfo.Current.Id] == null)
		{
			CharacterManager.Current.Keys[GameInfo.Current.Id] = new System.Collections.Generic.Dictionary<int, int>() { { 6, 0 }, { 7, 0 }, { 8, 0 }, { 9, 0 } };
		}
		foreach (int item in FixedItems)
		{
			// Ids that have a per-world counter are capped by worldOptions.Keys, and once the
			// count reaches that limit the item is skipped. Other ids drop every time.
			if (CharacterManager.Current.Keys[GameInfo.Current.Id].ContainsKey(item))
			{
				if (CharacterManager.Current.Keys[GameInfo.Current.Id][item] >= GameBehaviour.worldOptions.Keys[item])
				{
					continue;
				}
				CharacterManager.Current.Keys[GameInfo.Current.Id][item]++;
			}
			Database.DropItemById(item,transform.position + transform.forward * 0.2f);
		}
		if (DropQuality != DropQualityEnum.None)
		{
			Database.GenerateLootDropItems(DropQuality,DropRate,
                GameBehaviour.worldOptions.DropLevels,
                transform.position);
		}
		// Experience always drops, as an orb just above the body.
		ExpOrb orb = ExpOrb.Init(Exp);
		orb.transform.position = transform.position + Vector3.up * 0.2f;
	}
}
