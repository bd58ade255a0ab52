/*
 * Trap that fires only when an action's activator name matches its condition, at most once per
 * five seconds. The Attack coroutine waits, plays the attack animation and open sound, deals
 * damage, then plays the close sound and the fall_back animation, about two seconds in all.
 */
using System.Collections;
using UnityEngine;

public class ActionTrap : UsableObjectBehaviour
{
	public ActivationCondition Condition;

	public float Damage;

	public AudioClip OpenSound;
	public AudioClip CloseSound;

	private float prewAttack = 0f;

	public override void Action(ActionData data)
	{
		if (Condition.Activator != data.Activator) return;
		// Start sets prewAttack to -999 so the first trigger passes this cooldown.
		if (Time.timeSinceLevelLoad < prewAttack + 5f) return;
		
		prewAttack = Time.timeSinceLevelLoad;
		StartCoroutine(Attack());
	}

	private void Start()
	{
		prewAttack = -999;
		Status = ObjectActionEnum.Close;
	}

	private IEnumerator Attack()
	{
		yield return new WaitForSeconds(0.5f);
		PlayAnimation("attack",1);
		SoundManager.Play(OpenSound, transform.position,1);
		yield return new WaitForSeconds(0.5f);
		DealDamage();
		yield return new WaitForSeconds(1f);
		SoundManager.Play(CloseSound, transform.position,1);
		PlayAnimation("fall_back",3);
	}

	private void DealDamage()
	{
		Debug.DrawRay(transform.position + Vector3.up*3, Vector3.down*5, Color.cyan, 10);
		RaycastHit hit;
		// Casts 5 units down from 3 units above the trap on layer mask 512; a hit MobClass takes
		// the damage and the player check is skipped.
		if (Physics.Raycast(transform.position + Vector3.up * 3, Vector3.down, out hit, 5, 512))
		{
			var mob = hit.collider.GetComponent<MobClass>();
			if (mob != null)
			{
				mob.TakeDamage(Damage, Vector2.zero);
				return;
			}
		}

		if (Vector3.Distance(transform.position, GameBehaviour.inst.player.transform.position) < 2)
		{
			CharacterManager.Current.TakeDamage(Damage, DamageTypeEnum.Chaos,transform.position);
		}
	}
}
