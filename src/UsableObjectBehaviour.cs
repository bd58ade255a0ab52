using UnityEngine;

/// <summary>
/// Base for world objects worked by levers and taps; Status is saved and restored with the level.
/// </summary>
public class UsableObjectBehaviour : MonoBehaviour
{
    public ObjectActionEnum Status;

    /// <summary>
    /// The message a lever sends through SendMessage.
    /// </summary>
    public virtual void Action(ActionData data)
    {
    }

    /// <summary>
    /// A tap on the object.
    /// </summary>
    public virtual void UseItem()
    {
    }

    protected void PlayAnimation(string name, float speed)
    {
        if (animation == null || animation.GetClip(name) == null)
        {
            Debug.LogWarning(string.Format("{0} dont have animation: {1}", gameObject.name, name));
            return;
        }
        animation[name].speed = speed;
        animation.Play(name);
    }
}
