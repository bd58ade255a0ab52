/*
 * Exposes the last awakened instance so that plain classes can start coroutines.
 */
using UnityEngine;

public class PluginManagerBehavoiur : MonoBehaviour {
	public static PluginManagerBehavoiur inst;

	void Awake () {
		inst = this;
	}
}
