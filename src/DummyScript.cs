/*
 * Mob whose empty Update and Start overrides mean it never acts on its own. TakeDamage shows a
 * health bar and calls Die at zero health or below. Attack blends the attack clip, damages the
 * player after 0.5 s and returns to idle 2 s later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DummyScript : MobClass
{
    protected override void  Update()
    {
       
    }
    protected override void Start()
    {
       
    }

    public override void TakeDamage(float damage, Vector2 pos)
    {
        GameGUI.inst.SetNewHealthBar(this, damage, pos);

        this.Health -= damage;

        if (this.Health <= 0)
        {
            this.Die();
        }
    }

    public override void Die()
    {
        this.collider.enabled = false;
        this.animation.Stop();
        this.animation.Play("die");
        Destroy(this.gameObject, 10f);
        // Removing this component at once ends its TakeDamage handling, while the body stays for
        // 10 s as the death clip plays.
        Destroy(this);
    }

    public override void Attack()
    {
        if (this.AttackSound != null)
        {
            SoundManager.Play(this.AttackSound, transform.position, 1f);
        }

        this.StartCoroutine(this.AttackCourutine(() => { CharacterManager.Current.TakeDamage(this.Damage, this.DamageType, this.transform.position); } ));
    }

    private IEnumerator AttackCourutine(Action onHitFunc)
    {
        this.animation.Blend("attack");
        yield return new WaitForSeconds(0.5f);
        onHitFunc.Invoke();

        yield return new WaitForSeconds(2.0f);
        this.animation.Blend("idle");
    }
}
