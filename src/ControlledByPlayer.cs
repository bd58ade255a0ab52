/*
 * Toggles an object between Open and Close and sends delayed Action messages to target objects
 * after each toggle. ObjectActionClass pairs a target, the action to send and a delay.
 * DelayedAction waits that delay, then sends an ActionData naming this object, which DoorOpen
 * matches against its conditions. UseItem blocks repeated or wrong-type activation. It lets a
 * Broken object with UseItemOnUse be repaired with an inventory item into ReadyToUse, and
 * otherwise flips the state. Start only replays the animation for the saved status.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class ObjectActionClass
{
    public GameObject Target;
    public ObjectActionEnum Action;
    public float Delay;
}

public class ControlledByPlayer : InteractiveObject
{
    public InterfaceTypeEnum InterfaceType;
    public string AnimationOnReady = string.Empty;
    public string AnimationOnOpen = string.Empty;
    public string AnimationOnClose = string.Empty;
    public int UseItemOnUse;
    public ObjectActionClass [] ActionsOnOpen;
    public ObjectActionClass [] ActionsOnClose;
    public AudioClip OpenSound;
    public AudioClip CloseSound;
    public AudioClip OnReadySound;
    public string BadAttemptMessage = String.Empty;

    /// <summary>
    /// Real-time stamp of the last accepted activation, read for the one-second cooldown.
    /// </summary>
    private float prevActivation;

    private void Start()
    {
        // ReadyToUse is checked outside the Open/Close chain, so it only plays AnimationOnReady.
        if (Status == ObjectActionEnum.ReadyToUse)
        {
            this.PlayAnimation(AnimationOnReady);
        }
        if (Status == ObjectActionEnum.Open)
        {
            this.PlayAnimation(AnimationOnOpen);
        }
        else if (Status == ObjectActionEnum.Close)
        {
            this.PlayAnimation(AnimationOnClose);
        }
    }

    public override void UseItem(bool activationByHand)
    {
        // realtimeSinceStartup ignores time scale, so the cooldown keeps running even at time
        // scale 0.
        if (Time.realtimeSinceStartup < this.prevActivation + 1.0f)
        {
            return;
        }

        if (this.animation != null && this.animation.isPlaying) return;

        // The stamp is set before the interface-type checks, so a rejected step or hand activation
        // still starts the cooldown.
        this.prevActivation = Time.realtimeSinceStartup;

        if (InterfaceType == InterfaceTypeEnum.StepOnly && activationByHand)
        {
            return;
        }

        if (InterfaceType == InterfaceTypeEnum.InterfaceOnly && !activationByHand)
        {
            return;
        }

        if (UseItemOnUse > 0 && Status == ObjectActionEnum.Broken)
        {
            if (!CharacterManager.Current.Inventory.IsHaveItem(UseItemOnUse))
            {
                Debug.Log("Player dont have item: " + UseItemOnUse);
                this.PlayAnimation("bad_attempt");

                if (this.BadAttemptMessage != String.Empty)
                {
                    GameGUI.inst.ShowModalMessage(L._(this.BadAttemptMessage), false);
                }
                return;
            }
            else
            {
                if (OnReadySound != null)
                {
                    SoundManager.Play(OnReadySound, transform.position, 1.0f);
                }

                Debug.Log("Player use item: " + UseItemOnUse);

                CharacterManager.Current.Inventory.DestroyItem(UseItemOnUse);
                this.PlayAnimation(AnimationOnReady);
                this.Status = ObjectActionEnum.ReadyToUse;

                // A repair runs ActionsOnClose, not ActionsOnOpen. The object then waits in
                // ReadyToUse until the next use.
                foreach (ObjectActionClass item in this.ActionsOnClose)
                {
                    StartCoroutine(this.DelayedAction(item));
                }

                CharacterManager.SavePlayer(CharacterManager.Current.Id);
                WorldLoader.SaveWorld(WorldBehaviour.instance, CharacterManager.Current.ProgressLevel, CharacterManager.Current.Id);

                return;
            }
        }

        if (Status == ObjectActionEnum.Open)
        {
            Status = ObjectActionEnum.Close;
            this.PlayAnimation(AnimationOnClose);
            if (CloseSound != null)
            {
                SoundManager.Play(this.CloseSound, transform.position, 1f);
            }

            foreach(ObjectActionClass item in this.ActionsOnClose)
            {
                StartCoroutine(this.DelayedAction(item));
            }
        }
        else if (Status == ObjectActionEnum.Close || Status == ObjectActionEnum.ReadyToUse)
        {
            Status = ObjectActionEnum.Open;
            this.PlayAnimation(AnimationOnOpen);

            if (this.OpenSound != null)
            {
                SoundManager.Play(this.OpenSound, transform.position, 1f);
            }

            foreach (ObjectActionClass item in this.ActionsOnOpen)
            {
                StartCoroutine(this.DelayedAction(item));
            }
        }
    }

    protected IEnumerator DelayedAction(ObjectActionClass item)
    {
        yield return new WaitForSeconds(item.Delay);
        // With DontRequireReceiver, a target that has no Action method is skipped without an
        // error.
        item.Target.SendMessage("Action", new ActionData(this.gameObject, item.Action), SendMessageOptions.DontRequireReceiver);
    }
}
