/*
 * Base for usable world objects. It holds the saved Status and a UseItem that does nothing unless
 * a subclass overrides it. PlayAnimation warns and skips when the animation component or the clip
 * is missing.
 */
using UnityEngine;

public class InteractiveObject : MonoBehaviour
{
    public ObjectActionEnum Status; 

    public virtual void UseItem(bool activationByHand) { }

    protected void PlayAnimation(string name, bool instant = false)
    {
        if (this.animation == null)
        {
            Debug.LogWarning(string.Format("{0} dont have animation component", this.gameObject.name));
            return;
        }

        if (this.animation.GetClip(name) == null)
        {
            Debug.LogWarning(string.Format("{0} dont have animation: {1}", this.gameObject.name, name));
            return;
        }

        if (instant)
        {
            // At speed 999 the clip finishes almost at once, which is how an already-open state is
            // restored.
            this.animation[name].speed = 999f;
        }
        else
        {
            this.animation[name].speed = 1f;
        }

        this.animation.Play(name);
    }
}
