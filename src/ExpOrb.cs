/*
 * Experience orb that flies toward the camera once within 4 units and grants its stored exp on
 * arrival. Init spawns the prefab and sets the amount. Farther than 4 units away, the orb stays
 * still.
 */
using UnityEngine;

public class ExpOrb : MonoBehaviour
{
    private float exp;

    public static ExpOrb Init(float expCount)
    {
        GameObject go = Instantiate(Loader.GetObject("exp_object_prefab")) as GameObject;
        ExpOrb eo = go.AddComponent<ExpOrb>();
        eo.exp = expCount;
        return eo;
    }

    private void Start()
    {
        
    }

    private void Update()
    {        
        Vector3 cpos = Camera.main.transform.position;
        float distToPlayer = Vector3.Distance(cpos, this.transform.position);
        Vector3 moveVector = (cpos - transform.position).normalized * Time.deltaTime;

        if (distToPlayer < 0.1f)
        {
            CharacterManager.Current.AddExp(this.exp);
            Destroy(this.gameObject);
        }
        else if (distToPlayer < 4f)
        {
            transform.position = transform.position + moveVector * 3f;

            // A negative dot means this step passed the camera, so the exp is granted then.
            if (Vector3.Dot(moveVector.normalized, (cpos - transform.position).normalized) < 0f)
            {
                CharacterManager.Current.AddExp(this.exp);
                Destroy(this.gameObject);
            }
        }
    }
}
