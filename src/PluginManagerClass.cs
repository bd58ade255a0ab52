/*
 * Lazily created singleton that buys gem packs and credits promotional rewards as gems. On first
 * access it also creates a persistent PluginManager object when none exists, which gives the class
 * a MonoBehaviour to run coroutines on.
 */
using UnityEngine;
using System.Collections.Generic;
using DalriVex.Center;
using Prime31;

public class PluginManagerClass {
    static PluginManagerClass inst;

    public bool isWaitResult;

    public static PluginManagerClass Instance {
        get {
            if (inst == null) {
                inst = new PluginManagerClass();
                if (PluginManagerBehavoiur.inst == null) {
                    var go = new GameObject("PluginManager");
                    go.AddComponent<PluginManagerBehavoiur>();
                    GameObject.DontDestroyOnLoad(go);
                }
            }
            return inst;
        }
    }

    public PluginManagerClass() {
        SGPromo.OnRewardReceived += SGPromo_OnRewardReceived;
    }

	public void BuyGems(int count) {
        isWaitResult = true;
        PluginManagerBehavoiur.inst.StartCoroutine(BuyingProgress());

        // The product id is gems_ plus count. Gems and the paid flag are granted only when the
        // purchase succeeds.
        SGIAP.Buy("gems_"+count, true, (result, product, error) => {
			if (result) {
				Options.AddGems(count);
                Options.SetPayed();
            }
            isWaitResult = false;
		}, "default");
	}

    public System.Collections.IEnumerator BuyingProgress() {
        float startTime = Time.realtimeSinceStartup;
        // Checks every half second and clears isWaitResult after 3 real-time seconds, even if the
        // purchase callback has not yet answered.
        while (isWaitResult && startTime + 3f > Time.realtimeSinceStartup) {
            yield return new WaitForSeconds(0.5f);
        }
        isWaitResult = false;
    }

    void SGPromo_OnRewardReceived(IEnumerable<DalriVex.Center.Client.Response.Reward> rewards) {
        foreach(var r in rewards) {
            Options.AddGems(r.rewardAmount);
        }
    }

}
