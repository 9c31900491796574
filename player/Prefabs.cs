using UnityEngine;

namespace Player
{
	/// <summary>The prefabs the scripts load by path, registered with the stand-in's Resources.</summary>
	public static class Prefabs
	{
		public static void RegisterAll()
		{
			// A weapon or handle prefab is spawned only to read its sprite (Actor, MainMenu).
			foreach (ItemDB.item item in ItemsWithPrefabs())
			{
				Sprite(("Weapons/" + item.prefab));
				if (item.hasHandle) Sprite("Handles/" + item.prefab);
			}
		}

		static ItemDB.item[] ItemsWithPrefabs()
		{
			GameObject db = GameObject.Find("DATABASE");
			return db == null ? new ItemDB.item[0] : db.GetComponent<ItemDB>().items;
		}

		static void Sprite(string path)
		{
			StandIn.Assets.Prefab(path, go => go.AddComponent<SpriteRenderer>().sprite = Resources.Load<UnityEngine.Sprite>(path));
		}
	}
}
