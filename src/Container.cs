/*
 * Chest that may need a key item before it opens, then drops fixed and random loot and saves the
 * player and world. UseItem only reacts to hand activation. A Broken chest with UseItemOnUse set
 * uses up one matching item and becomes Close. A Close chest becomes Open in the same call and
 * runs Open. Open either plays the opening animation or swaps in DestroyedObjectPrefab through
 * SpawnBroken, which destroys this object. Start restores the opened look for chests loaded as
 * Open.
 */
using UnityEngine;
using DalriVex.Center;

public class Container : InteractiveObject
{
    public DropQualityEnum DropQuality;
    public float DropRate;
    /// <summary>
    /// Dropped on every opening. Ids found in the per-game counter table are skipped once they
    /// reach the world limit.
    /// </summary>
    public int[] FixedItems;
    public int UseItemOnUse;
    public GameObject DestroyedObjectPrefab;
    public AudioClip OpenSound;
    public AudioClip BadAttemptSound;

    private void Start()
    {
        if (this.Status == ObjectActionEnum.Open)
        {
            this.RestoreOpen();
        }
    }

    public override void UseItem(bool activationByHand)
    {
        // Callers that pass false, such as a step trigger, are ignored. A projectile opens the
        // chest by passing true.
        if (!activationByHand) return;

        if (this.UseItemOnUse > 0 && this.Status == ObjectActionEnum.Broken)
        {
            bool isEnough = false;

            foreach (InventoryItem item in CharacterManager.Current.UnusedItems)
            {
                if (item.StuffId == this.UseItemOnUse)
                {
                    isEnough = true;

                    // The break right after Remove means the foreach never continues over the
                    // changed list.
                    CharacterManager.Current.UnusedItems.Remove(item);
                    break;
                }
            }

            // The inventory is looked at only when the stash had no key, so one key is used up.
            if (!isEnough && CharacterManager.Current.Inventory.IsHaveItem(this.UseItemOnUse))
            {
                CharacterManager.Current.Inventory.DestroyItem(this.UseItemOnUse);
                isEnough = true;
            }

            if (isEnough)
            {
                if (this.UseItemOnUse == 9) SGAnalytics.NewDesignEvent("Open:Chest:Stone");
                if (this.UseItemOnUse == 6) SGAnalytics.NewDesignEvent("Open:Chest:Iron");
                if (this.UseItemOnUse == 7) SGAnalytics.NewDesignEvent("Open:Chest:Silver");
                if (this.UseItemOnUse == 8) SGAnalytics.NewDesignEvent("Open:Chest:Golden");

                // Setting Close lets the check at the end of UseItem open the chest in this same
                // call, so one use both unlocks and opens it.
                this.Status = ObjectActionEnum.Close;
                CharacterManager.SavePlayer(CharacterManager.Current.Id);
                WorldLoader.SaveWorld(WorldBehaviour.instance, CharacterManager.Current.ProgressLevel, CharacterManager.Current.Id);
            }
            else
            {
                this.PlayAnimation("bad_attempt");
                if (this.BadAttemptSound != null)
                {
                    SoundManager.Play(this.BadAttemptSound, transform.position, 1f);
                }
                // Only required item ids 6 to 9 send the player to the key shop. Other ids just
                // get the bad-attempt animation and sound.
                if(this.UseItemOnUse > 5 && this.UseItemOnUse < 10)
                {
                    DalriVex.Center.SGAnalytics.NewDesignEvent("IAP:Open:OpenChest");
                    ShopGUI.ShowKey(this.UseItemOnUse);
                }
                return;
            }
        }

        if (Status == ObjectActionEnum.Close)
        {
            Status = ObjectActionEnum.Open;
            this.Open();
        }
    }

    private void RestoreOpen()
    {
        if (this.DestroyedObjectPrefab != null)
        {
            this.SpawnBroken(true);
        }
        else
        {
            this.PlayAnimation("opening", true);
            this.collider.enabled = false;
        }
    }

    private void Open()
    {
        // The counter table is created on first use with zero counts for ids 6, 7, 8 and 9, so
        // only those ids are ever capped.
        if (CharacterManager.Current.Keys[GameInfo.Current.Id] == null)
        {
            CharacterManager.Current.Keys[GameInfo.Current.Id] = new System.Collections.Generic.Dictionary<int, int>() { { 6, 0 }, { 7, 0 }, { 8, 0 }, { 9, 0 } };
        }
        foreach (int itemId in FixedItems)
        {
            if (CharacterManager.Current.Keys[GameInfo.Current.Id].ContainsKey(itemId))
            {
                // At the cap, the item is skipped entirely, with no drop and no event. With a
                // limit of 2 and a count of 2, a third chest drops nothing for that id.
                if (CharacterManager.Current.Keys[GameInfo.Current.Id][itemId] >= GameBehaviour.worldOptions.Keys[itemId])
                    continue;
                CharacterManager.Current.Keys[GameInfo.Current.Id][itemId]++;
            }

            if (itemId == 9) SGAnalytics.NewDesignEvent("Found:Key:Stone");
            if (itemId == 6) SGAnalytics.NewDesignEvent("Found:Key:Iron");
            if (itemId == 7) SGAnalytics.NewDesignEvent("Found:Key:Silver");
            if (itemId == 8) SGAnalytics.NewDesignEvent("Found:Key:Golden");

            Database.DropItemById(itemId, transform.position + transform.forward * 0.2f);
        }

        if (this.DropQuality != DropQualityEnum.None)
        {
            Database.GenerateLootDropItems(DropQuality, DropRate, GameBehaviour.worldOptions.DropLevels, transform.position);
        }

        // SpawnBroken queues this object for destruction, but the sound and saves below still run
        // in this call.
        if (this.DestroyedObjectPrefab != null)
        {
            this.SpawnBroken(false);
        }
        else
        {
            this.PlayAnimation("opening");
            this.collider.enabled = false;
        }

        if (OpenSound != null)
        {
            SoundManager.Play(this.OpenSound, transform.position, 0.5f);
        }
        CharacterManager.SavePlayer(CharacterManager.Current.Id);
        WorldLoader.SaveWorld(WorldBehaviour.instance, CharacterManager.Current.ProgressLevel, CharacterManager.Current.Id);
    }

    private void SpawnBroken(bool instant)
    {
        GameObject go = Instantiate(this.DestroyedObjectPrefab) as GameObject;
        go.transform.parent = this.transform.parent;

        // Without a Container, the copy gets a plain InteractiveObject marked Open, whose UseItem
        // does nothing.
        if (go.GetComponent<Container>() == null)
        {
            go.AddComponent<InteractiveObject>().Status = ObjectActionEnum.Open;
        }
        
        go.name = this.gameObject.name;
        // The height comes from the prefab asset, not from this chest, so the broken model sits at
        // the prefab's own y.
        go.transform.position = new Vector3(transform.position.x,
                                            DestroyedObjectPrefab.transform.position.y,
                                            transform.position.z);
        go.transform.rotation = transform.rotation;
        go.transform.localScale = transform.localScale;
        // On restore, the particle component is removed at once so no break effect plays. On a
        // live opening, it is removed after 8 s.
        if (instant)
        {
            Destroy(go.GetComponentInChildren<ParticleSystem>());
        }
        else
        {
            Destroy(go.GetComponentInChildren<ParticleSystem>(), 8f);
        }
        Destroy(this.gameObject);
    }
}
