/*
 * Drives a quest map pin. init hides its graphics. activate writes level, zone, quest and icon,
 * and can reskin the pin for boss or arena quests. open and close replay the matching sprite group
 * clip.
 */
using UnityEngine;

public class QuestPin : MonoBehaviour {
	public int zone = -1;
	public int quest = -1;
	public bool isOpen;
	
	public Transform myTransform;
	public SpriteGroup mySpriteGroup;
	public SpriteRenderer icon;
	public TextMesh levelReadout;
	public MeshRenderer levelReadoutRend;
	
	//boss stuff
	public bool boss;
	public bool arena;
	
	public SpriteRenderer[] renderersToConvert;
	public Sprite[] bossSet;
	public Sprite[] arenaSet;
	
	public SpriteRenderer skullIcon;
	public SpriteRenderer arenaIcon;
	
	//close all active quest graphics
	public void init() {
		// SpriteGroup ignores the clip name when deactivating.
		mySpriteGroup.setStatus(false, string.Empty);
		levelReadoutRend.enabled = false;
	}
	
	public void activate(int questLevel, int theZone, int theQuest, Sprite theIconSprite, bool isBoss, bool isArena) {
		levelReadout.text = questLevel.ToString();
		levelReadoutRend.enabled = true;
		zone = theZone;
		quest = theQuest;
		mySpriteGroup.setStatus(true, "close");
		icon.sprite = theIconSprite;
		// If both flags are set, the arena sprites win because they are applied last. bossSet and
		// arenaSet need at least as many entries as renderersToConvert.
		if(isBoss) {
			boss = true;
			levelReadoutRend.enabled = false;
			skullIcon.enabled = true;
			for(int i = 0; i < renderersToConvert.Length; i++) {
				renderersToConvert[i].sprite = bossSet[i];
			}
		}
		if(isArena) {
			arena = true;
			arenaIcon.enabled = true;
			levelReadoutRend.enabled = false;
			for(int i = 0; i < renderersToConvert.Length; i++) {
				renderersToConvert[i].sprite = arenaSet[i];
			}
		}
	}
	public void open() {
		isOpen = true;
		mySpriteGroup.setStatus(true, "open");
	}
	public void close() {
		isOpen = false;
		mySpriteGroup.setStatus(true, "close");
	}


}
