/*
 * Swings a trap forward and back without end after a one-time delay, and hits whatever is below it
 * halfway through each swing. Start launches the Pendulum coroutine, which times each half-swing
 * from the clip length and calls DealDamage at the midpoint. DealDamage looks for a mob first and
 * checks the player only if it found none.
 */
using System;
using UnityEngine;
using System.Collections;

public class AxeTrapScript : MonoBehaviour
{
    public float Damage;
    public string AnimationForward;
    public string AnimationBackward;
    public float Delay;
    public AudioClip SoundEffect;

    private void Start()
    {
        this.StartCoroutine(this.Pendulum());
    }

    private IEnumerator Pendulum()
    {
        // Delay is waited only once, before the first swing. After that, swings follow each other
        // with only the tiny wait at the end of the loop.
        yield return new WaitForSeconds(this.Delay);

        while (true)
        {
            if (AnimationForward != null && AnimationForward != String.Empty)
            {
                // Each swing is split into two half-waits that add up to the clip length. A 2 s
                // clip waits 1 s, deals damage, then waits another 1 s.
                float duration = animation[AnimationForward].length;
                this.animation.Play(AnimationForward);

                if (SoundEffect != null)
                {
                    SoundManager.Play(SoundEffect, transform.position, 1.0f);
                }
                yield return new WaitForSeconds(duration / 2);

                this.DealDamage();

                yield return new WaitForSeconds(duration / 2);
            }

            if (AnimationBackward != null && AnimationBackward != String.Empty)
            {
                float duration = animation[AnimationBackward].length;
                this.animation.Play(AnimationBackward);

                if(SoundEffect != null)
                {
                    SoundManager.Play(SoundEffect, transform.position, 1.0f);
                }
                
                yield return new WaitForSeconds(duration / 2);

                this.DealDamage();

                yield return new WaitForSeconds(duration / 2);
            }

            // If both clip names are empty, this is the loop's only yield, so the wait keeps the
            // coroutine from spinning inside one frame.
            yield return new WaitForSeconds(0.001f);
        }
    }

    private void DealDamage()
    {
        Debug.DrawRay(this.transform.position + Vector3.up * 3, Vector3.down * 5, Color.cyan, 0.5f);

        RaycastHit rhit;
        if (Physics.Raycast(this.transform.position + Vector3.up * 3, Vector3.down, out rhit, 5, 1 << 9))
        {
            MobClass mcomp = rhit.collider.GetComponent<MobClass>();
            if (mcomp != null)
            {
                mcomp.TakeDamage(this.Damage, Vector2.zero);
                // A swing that hits a mob returns here and never checks the player.
                return;
            }
        }

        if (Vector3.Distance(this.transform.position, GameBehaviour.inst.player.transform.position) < 1.0f)
        {
            CharacterManager.Current.TakeDamage(this.Damage, DamageTypeEnum.Physical, this.transform.position);
        }
    }

}
