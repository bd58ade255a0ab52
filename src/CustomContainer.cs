/*
 * Chest that, once an optional key item is used up, drops a set of generated items and one health
 * item. UseItem consumes KeyId from the inventory to turn Broken into Close, and a Close chest
 * opens in the same call. If the key is missing, it shows the free-key shop instead. Start replays
 * the opened look instantly when the saved status is Open.
 */
using UnityEngine;

public class CustomContainer : InteractiveObject
{
    public AudioClip OpenSound;

    public int KeyId;

    private void Start()
    {
        if (Status == ObjectActionEnum.Open)
        {
            this.RestoreOpen();
        }
    }

    /// <summary>
    /// activationByHand is never read, so step and hand activation both count here.
    /// </summary>
    public override void UseItem(bool activationByHand)
    {
        if (KeyId > 0 && Status == ObjectActionEnum.Broken)
        {
            if (!CharacterManager.Current.Inventory.IsHaveItem(KeyId))
            {
                Debug.Log("Player dont have item: " + KeyId);
                ShopGUI.ShowFreeKey();
                return;
            }
            else
            {
                Debug.Log("Player use item: " + KeyId);

                CharacterManager.Current.Inventory.DestroyItem(KeyId);

                Status = ObjectActionEnum.Close;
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
        this.PlayAnimation("opening", true);
        this.collider.enabled = false;
    }

    private void Open()
    {       
        Database.DropItem(Database.GenerateItem(1, StatsEnum.Str, 0, 0f, -1), transform.position, false);
        Database.DropItem(Database.GenerateItem(1, StatsEnum.Agi, 0, 0f, -1), transform.position, false);
        Database.DropItem(Database.GenerateItem(1, StatsEnum.Int, 0, 0f, -1), transform.position, false);
        // These three items use the stat numbered Icon % 3. For example, icon 5 gives stat value
        // 2, with the third argument set to 2, 3 and 4 for the three drops.
        Database.DropItem(Database.GenerateItem(1, (StatsEnum)(CharacterManager.Current.Icon % 3), 2, 0f, 0), transform.position, false);
        Database.DropItem(Database.GenerateItem(1, (StatsEnum)(CharacterManager.Current.Icon % 3), 3, 0f, 0), transform.position, false);
        Database.DropItem(Database.GenerateItem(1, (StatsEnum)(CharacterManager.Current.Icon % 3), 4, 0f, 0), transform.position, false);
        Database.DropItem(Database.GetUsableItem(new CustomVector(1, 1), BonuseType.Health), transform.position, false);

        this.PlayAnimation("opening");
        this.collider.enabled = false;

        if (OpenSound != null)
        {
            SoundManager.Play(this.OpenSound, transform.position, 0.5f);
        }
    }
}
