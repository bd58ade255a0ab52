/*
 * Serializable condition: an activator name, the status that opens, and a current status.
 */
using System;

[Serializable()]
public class ActivationCondition
{
	public string Activator;
	
	public ObjectActionEnum StatusToOpen;
	
	public ObjectActionEnum Status = ObjectActionEnum.Close;
}
