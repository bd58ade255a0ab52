/*
 * Pairs a message string with a GameObject and a Close flag.
 */
using UnityEngine;

public class DialogMessage
{
	public string Message;
	public GameObject Obj;
	public bool Close;
	
	public DialogMessage(GameObject obj, string message)
	{
		Obj = obj;
		Message = message;
	}
}
