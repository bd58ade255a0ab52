/*
 * Door that opens only when every ActivationCondition has reached its StatusToOpen. Action,
 * reached by SendMessage from switches, stores the sent action on the condition whose Activator is
 * the sender and then rechecks. Start runs the same check once.
 */
using UnityEngine;
using System;
using System.Collections;

public class DoorOpen : UsableObjectBehaviour
{
    public AudioClip OpenSound;
    public AudioClip CloseSound;

    public ActivationCondition [] ActivationConditions;

    public override void Action(ActionData actionData)
    {
        foreach (ActivationCondition condItem in this.ActivationConditions)
        {
            if (actionData.Activator == condItem.Activator)
            {
                condItem.Status = actionData.Action;
                this.CheckStatuses();
                return;
            }
        }

        Debug.LogWarning("DoorOpen: Wrong activator object --> " + actionData.Activator);
    }

    private void Start()
    {
        this.CheckStatuses();
    }

    private void CheckStatuses()
    {
        // With no conditions, the loop is skipped and the door opens.
        foreach (ActivationCondition condItem in this.ActivationConditions)
        {
            if (condItem.StatusToOpen != condItem.Status)
            {
                if (this.Status == ObjectActionEnum.Open)
                {
                    this.Status = ObjectActionEnum.Close;

                    this.animation.Play("closing");
                    if (CloseSound != null)
                    {
                        SoundManager.Play(CloseSound, transform.position, 1f);
                    }
                    this.StartCoroutine(this.SwitchCollider(true));
                }
                // The first unmet condition ends the check. A door that is already closed stays as
                // it is, with no animation or sound.
                return;
            }
        }

        // Opening does not test the current status, so every fully met check replays the opening
        // animation and sound.
        this.Status = ObjectActionEnum.Open;
        this.animation.Play("opening");
        if (OpenSound != null)
        {
            SoundManager.Play(OpenSound, transform.position, 1f);
        }
        this.StartCoroutine(this.SwitchCollider(false));
    }

    private IEnumerator SwitchCollider(bool status)
    {
        yield return new WaitForSeconds(1.0f);
        this.collider.enabled = status;
    }
}
