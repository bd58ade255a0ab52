/*
 * Records which game object triggered an action, by name, and the action taken.
 */
using System;
using UnityEngine;



[Serializable]
public class ActionData
{
    public string Activator;
    public ObjectActionEnum Action;

    public ActionData(GameObject who, ObjectActionEnum what)
    {
		if(who != null)
			Activator = who.name;
        Action = what;
    }
}
