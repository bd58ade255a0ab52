/*
 * Moves an existing object in a straight line, damages the first collider its raycast hits, then
 * fades out or is destroyed. Init attaches the component, sets the end time from level time and
 * starts the audio if sound is enabled. Each Update either fades light and volume for one second
 * after ReadyToDestroy, or moves forward and checks for a hit, the player and the timeout.
 * ReadyToDestroy stops particle emission, stores the starting light and volume, and destroys the
 * object after one second.
 */
using UnityEngine;

public class FlyAndDie : MonoBehaviour
{
    private Vector3 velocity;
    private float endTime;
    private float DamageToTarget;
    private GameObject hitEffectPrefab;

    private bool fading;

    private float startFadeTime;
    private float lightIntensity;
    private float soundIntensity;

    private Light lght;

    private bool instantDestroy;
    private bool HitPlayerToo;

    public static void Init(GameObject target, float damage, Vector3 velocity, float duration, GameObject hitEffectPrefab = null, bool instantDestroy = false, bool hitPlayerToo = false)
    {
        FlyAndDie fd = target.AddComponent<FlyAndDie>();

        fd.instantDestroy = instantDestroy;
        fd.HitPlayerToo = hitPlayerToo;
        fd.velocity = velocity;
        // endTime uses the same scaled level clock that the timeout check reads.
        fd.endTime = Time.timeSinceLevelLoad + duration;
        fd.DamageToTarget = damage;
        fd.hitEffectPrefab = hitEffectPrefab;

        if (SoundManager.Instance.Enabled)
        {
            if (fd.audio != null)
                fd.audio.Play();
        }
    }

    private void Update()
    {
        if (this.fading)
        {
            float progress = Mathf.Clamp01((Time.timeSinceLevelLoad - startFadeTime) / 1.0f);
            
            if(this.lght != null)
            {
                this.lght.intensity = Mathf.Lerp(this.lightIntensity, 0f, progress);
            }

            if (this.audio != null)
            {
                this.audio.volume = Mathf.Lerp(this.soundIntensity, 0f, progress);
            }

            return;
        }

        Vector3 lastpos = transform.position;
        Vector3 moveVector = velocity * Time.deltaTime;
        transform.position += moveVector;

        RaycastHit rhit;
        // The ray starts at the previous position and reaches three times this frame's step, so it
        // also looks past the new position.
        if (Physics.Raycast(lastpos, moveVector.normalized, out rhit, moveVector.magnitude * 3.0f))
        {
            MobClass mcomp = rhit.collider.GetComponent<MobClass>();
            if (mcomp != null)
            {
                mcomp.TakeDamage(DamageToTarget, Camera.main.WorldToScreenPoint(rhit.point));
                string path = string.Empty;

                if(mcomp.DamageEffect == TakeDamageEffectEnum.Blood)
                {
                    path = "MobsBloodHitPrefab";
                } 
                else if(mcomp.DamageEffect == TakeDamageEffectEnum.Minerals)
                {
                    path = "MobsFlindersHitPrefab";
                }

                GameObject hitEffect = Instantiate(Loader.GetObject(path)) as GameObject;
                hitEffect.transform.position = rhit.point;
            }

            Container cont = rhit.collider.GetComponent<Container>();

            // Only containers that have a broken-version prefab are opened by a projectile hit.
            if(cont != null && cont.DestroyedObjectPrefab != null)
            {
                cont.UseItem(true);
            }

            if (hitEffectPrefab != null)
            {
                GameObject go = Instantiate(hitEffectPrefab) as GameObject;
                
                if (mcomp != null)
                {                    
                    go.transform.position = this.transform.position;
                }
                else
                {
                    go.transform.position = this.transform.position;
                }
            }

            // Once fading is set, the next Update only fades, so the projectile stops moving.
            this.ReadyToDestroy();
        }

        // This check ignores the raycast. With HitPlayerToo set, passing within 0.2 units of the
        // player deals magic damage.
        if(HitPlayerToo && Vector3.Distance(GameBehaviour.inst.player.transform.position, this.transform.position) < 0.2f)
        {
            if (hitEffectPrefab != null)
            {
                GameObject go = Instantiate(hitEffectPrefab) as GameObject;
                go.transform.position = this.transform.position;
            }

            CharacterManager.Current.TakeDamage(this.DamageToTarget, DamageTypeEnum.Magic, this.transform.position);
            this.ReadyToDestroy();
        }

        if (endTime < Time.timeSinceLevelLoad)
        {
            this.ReadyToDestroy();
        }
    }

    private void ReadyToDestroy()
    {
        if (instantDestroy)
        {
            Destroy(this.gameObject);
            return;
        }

        this.fading = true;
        this.startFadeTime = Time.timeSinceLevelLoad;

        this.lght = this.gameObject.GetComponentInChildren<Light>();
        
        if (lght != null)
        {
            this.lightIntensity = this.lght.intensity;
        }
        if(this.audio != null)
        {
            this.soundIntensity = this.audio.volume;
        }

        ParticleSystem[] pss = this.gameObject.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem ps in pss)
        {
            ps.enableEmission = false;
        }

        // One second matches the fade length used in Update.
        Destroy(this.gameObject, 1f);
    }
}
