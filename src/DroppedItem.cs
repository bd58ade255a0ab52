/*
 * Loot sprite that hops to a target spot, hovers there, then flies to the camera to be picked up.
 * Init builds it from a loaded prefab at height 0.25 and sets desiredPos from the move vector.
 * Update keeps it facing the camera and works by age. It hops for one second, then hovers until
 * three seconds have passed or while the inventory is full, then is drawn in within 1.6 units
 * until Take adds it to the inventory.
 */
using UnityEngine;

public class DroppedItem : MonoBehaviour
{
    public InventoryItem item;
    Vector3 pos;
    Vector3 desiredPos;

    float startRandom;
    float startTime;

    /// <summary>
    /// Keeps the inventory-full note from repeating until the camera moves more than 1.6 units
    /// away.
    /// </summary>
    bool messageSended;
    bool alreadyTaken;

    public static DroppedItem Init(InventoryItem item, Vector3 position, Vector3 moveVector)
    {
        position.y = 0.25f;

        GameObject mainObj = Instantiate(Loader.GetObject("item_sprite")) as GameObject;
        mainObj.transform.localScale = Vector3.one * 0.2f;
        mainObj.transform.position = position;
        mainObj.renderer.material.mainTexture = Loader.GetItemIcon(item.StuffId);
        mainObj.transform.parent = WorldBehaviour.instance.transform;
        DroppedItem dr = mainObj.AddComponent<DroppedItem>();
        dr.item = item;
        dr.pos = position;
        dr.startRandom = Random.value * 100;
        dr.desiredPos = position + moveVector;
        return dr;
    }

    public void Take()
    {
        if (alreadyTaken) return;

        if (CharacterManager.Current.Inventory.PlaceNewItem(this.item))
        {
            alreadyTaken = true;
            Destroy(this.gameObject);
        }
        else
        {
            GameGUI.inst.AddInfoText(L._("inventory_is_full"));
        }
    }

    private void Start()
    {
        startTime = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        transform.forward = (this.transform.position - Camera.main.transform.position).normalized;
        // The pickup point sits 0.3 below and 0.2 in front of the camera.
        Vector3 cpos = Camera.main.transform.position - Camera.main.transform.up * 0.3f + Camera.main.transform.forward * 0.2f;
        float distToPlayer = Vector3.Distance(cpos, this.transform.position);

        if (Time.realtimeSinceStartup < startTime + 1.0f)
        {
            // Age times roughly pi makes the sine peak at 0.5 s, giving an arc up to 0.4 units
            // high.
            float sinCoeff = Mathf.Abs(Mathf.Sin((Time.realtimeSinceStartup-startTime)*3.14f));
            transform.position = Vector3.Slerp(transform.position, desiredPos + Vector3.up * 0.4f * sinCoeff, Time.deltaTime * 2f);
            return;
        }

        if (distToPlayer > 1.6f)
        {
            messageSended = false;
        }

        if (distToPlayer < 0.5f && !CharacterManager.Current.Inventory.IsHaveEmptySlot() && !messageSended)
        {
            GameGUI.inst.AddInfoText(L._("inventory_is_full"));
            messageSended = true;
        }

        if (!CharacterManager.Current.Inventory.IsHaveEmptySlot() || Time.realtimeSinceStartup < startTime + 3.0f)
        {
            transform.localScale = Vector3.one * 0.2f;
            transform.position = Vector3.Slerp(transform.position, desiredPos + Vector3.up * Mathf.Sin(startRandom + Time.realtimeSinceStartup) * 0.05f, Time.deltaTime);
            return;
        }

        Vector3 moveVector = (cpos - transform.position).normalized * Time.deltaTime * 3f;

        if (distToPlayer < 0.1f)
        {
            Take();
        }
        else if (distToPlayer < 1.6f)
        {
            // At 1.6 units, t is 0.3 and the scale is 0.14. From 0.2 units, t reaches 1 and the
            // sprite has shrunk to zero before pickup.
            transform.localScale = Vector3.Lerp(Vector3.one * 0.2f, Vector3.zero, 1.1f - distToPlayer / 2);
            transform.position = transform.position + moveVector;

            // A negative dot means this step passed the pickup point, so the item is taken at
            // once.
            if (Vector3.Dot(moveVector.normalized, (cpos - transform.position).normalized) < 0f)
            {
                Take();
            }
        }
        else
        {
            transform.position = desiredPos + Vector3.up * Mathf.Sin(startRandom + Time.timeSinceLevelLoad) * 0.1f;
        }
    }
}
