/*
 * Puzzle table where the player must use seven ingredient items, ids 101 to 107, in ascending
 * order, though they are shown in shuffled order. UseItem opens an immediate-mode window; a
 * correct click consumes the item and advances progress, while a wrong one drops back every item
 * consumed so far and resets progress to zero. SetProgress activates one child flask per step, and
 * once all seven are placed Update closes the window and destroys ObjectToRemove. Each progress
 * change clears saved, so the next Update writes both the player and the world save.
 */
using System.Linq;
using UnityEngine;

public class AlchemistTable : InteractiveObject
{
	public GameObject ObjectToRemove;
	
	public int progress;

	public bool ShowWindow;

	private int[] shuffle;

	private static AlchemistTable inst;

	private bool saved = false;

    public static void Hide()
    {
       if(inst != null) inst.ShowWindow = false;
    }

	private void Start()
	{
		inst = this;
		SetProgress();
		shuffle = new int[] {1,2,3,4,5,6,7};
		// Ordering by a random key per element gives a random permutation of 1..7; it only changes
		// the display order, never the required order.
		shuffle = shuffle.OrderBy(o => Random.value).ToArray(); 
	}
	
	public override void UseItem(bool activationByHand)
	{
		if (progress < 7) ShowWindow = true;
	}

	private void Update()
	{
        if (!saved)
		{
			Debug.Log("save");
			saved = true;
			CharacterManager.SavePlayer(CharacterManager.Current.Id);
            WorldLoader.SaveWorld(WorldBehaviour.instance,CharacterManager.Current.ProgressLevel, CharacterManager.Current.Id);
        }

		if (progress == shuffle.Length)
		{
			ShowWindow = false;
			Destroy(ObjectToRemove);
		}
	}

	private void OnGUI()
	{
		if (!ShowWindow) return;

		GUIPlus.CheckFonts();
		
		float width = Screen.width * 0.9f;
		float size = width / shuffle.Length;
		
		GUILayout.BeginArea(new Rect(Screen.width / 2 - width / 2, Screen.height * 0.6f - size / 2, width, size));
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();

		for (var i = 1; i < shuffle.Length+1; i++)
		{
			var id = 100 + shuffle[i-1];
			var rect = GUILayoutUtility.GetAspectRect(1, "label", GUILayout.Width(size));
			
			GUI.Box(rect, string.Empty, "itemBG");
			var ingredientOwn = CharacterManager.Current.Inventory.IsHaveItem(id);
			if (!ingredientOwn) GUI.color = Color.white * 0.5f;
			GUI.DrawTexture(rect, Loader.GetItemIcon(id));
			
			if (ingredientOwn && GUI.Button(rect, string.Empty, GUIStyle.none))
			{
				if (shuffle[i-1] == progress+1)
				{
					CharacterManager.Current.Inventory.DestroyItem(id);
					progress++;
					saved = false;
					SetProgress();
					SpawnEffect(true);
				}
				else
				{
				    // Example: at progress 3, items 101, 102 and 103 are dropped at the table
				    // before progress resets.
				    for (int j = 1; j < progress+1; j++)
				    {
				        Database.DropItemById(100 + j, transform.position);
				    }
					progress = 0;
					saved = false;
					SetProgress();
					SpawnEffect(false);
				}
				
			}
			GUI.color = Color.white;
			GUI.DrawTexture(rect, Loader.GetTexture("item_frame_transparent"));
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}

	private void SetProgress()
	{
		for (int i = 1; i < 8; i++)
		{
			// Expects children named alchimest_1 through alchimest_7; each one that becomes active
			// gets a flask effect that is destroyed after 5 seconds.
			var go = transform.Find("alchimest_" + i).gameObject;
			if (!go.activeSelf && i <= progress)
			{
				var iconProgress = Instantiate(Loader.GetObject("alchemist_successful_flask")) as GameObject;
				iconProgress.transform.position = go.transform.position; 
				Destroy(iconProgress,5);
			}
			go.SetActive(i <= progress);
		}
	}

	private void SpawnEffect(bool success)
	{
		Debug.Log(transform);
		GameObject effect;
		if(success)
			effect = Instantiate(Loader.GetObject("alchemist_successful")) as GameObject;
		else 
			effect = Instantiate(Loader.GetObject("alchemist_bad_attempt")) as GameObject;
		effect.transform.position = transform.position;
		Destroy(effect, 5);
	}
}
