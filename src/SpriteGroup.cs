/*
 * Handles a set of sprite renderers as one unit. cacheOffsets ranks sprites by depth; Sort turns
 * the group's z into a base sorting order and adds those ranks; setStatus shows or hides
 * everything together with the animator and particles. cacheOffsets must run before Sort, which
 * reads offsets by sprite index.
 */
using UnityEngine;

public class SpriteGroup : MonoBehaviour {

	public SpriteRenderer[] sprites;
	public int[] offsets;
	public int baseLayer;
	public Transform myTransform;
	public Animator myAnimator;
	public bool active;
	public bool alreadyProcessed;
	
	public int[] weaponSprites;
	public int[] handleSprites;
	public int[] offhandWeaponSprites;
	
	public bool canBlink;
	
	public ParticleSystem[] myParticles;
	
	public string find;
	public string replace;

	public void Sort() {
		// One unit of z is 12000 order steps, and larger z gives a lower order: z 0.01 gives base
		// -120, and z -0.01 gives 120.
		baseLayer = Mathf.RoundToInt(-12000*myTransform.position.z);
		for(int i = 0; i < sprites.Length; i++) {
			if(sprites[i] != null) {
				sprites[i].sortingOrder = baseLayer+offsets[i];
			}
		}
	}
	/// <summary>
	/// Works as a selection sort: each pass picks the unranked sprite with the largest z, so the
	/// farthest-back sprite gets offset 0. For example, z 0.2, 0.5, 0.1 get offsets 1, 0, 2. The
	/// strict &gt; keeps the lower index first on ties.
	/// </summary>
	public void cacheOffsets() {
		Transform[] spriteTransforms = new Transform[sprites.Length];
		bool[] alreadyRanked = new bool[sprites.Length];
		offsets = new int[sprites.Length];
		for(int i = 0; i < sprites.Length; i++) {
			spriteTransforms[i] = sprites[i].transform;
			alreadyRanked[i] = false;
		}
		
		int orderNumber = 0;
		int currentIndex;
		for(int i = 0; i < spriteTransforms.Length; i++) {
			currentIndex = -1;
			for(int j = 0; j < spriteTransforms.Length; j++) {
				if(currentIndex == -1 && !alreadyRanked[j]) {
					currentIndex = j;
				} else if(currentIndex != -1) {
					if(spriteTransforms[j].position.z > spriteTransforms[currentIndex].position.z && !alreadyRanked[j]) {
						currentIndex = j;
					}
				}
			}
			if(currentIndex != -1) {
				offsets[currentIndex] = orderNumber;
				alreadyRanked[currentIndex] = true;
				orderNumber++;
			}
		}
	}
	
	public void setStatus(bool activate, string whichClip) {
		if(activate) {
			if(myAnimator != null) {
				myAnimator.enabled = true;
				// With no clip name, the start state plays from time zero on layer 0.
				if(whichClip == string.Empty) {
					myAnimator.Play("start", 0, 0.0f);
				}
				else {
					myAnimator.Play(whichClip, 0, 0.0f);
				}
			}
		active = true;
			for(int i = 0; i < sprites.Length; i++) {
				if(sprites[i] != null) {
					sprites[i].enabled = true;
				}
			}
			if(myParticles != null) {
				for(int i = 0; i < myParticles.Length; i++) {
					myParticles[i].Play();
				}
			}
		} else {
			if(myAnimator != null) {
				myAnimator.enabled = false;
			}
			active = false;
			for(int i = 0; i < sprites.Length; i++) {
				if(sprites[i] != null) {
					sprites[i].enabled = false;
				}
			}
			if(myParticles != null) {
				for(int i = 0; i < myParticles.Length; i++) {
					myParticles[i].Stop();
				}
			}
		}
	}
	public void assumeColor(Color whichColor) {
		for(int i = 0; i < sprites.Length; i++) {
			if(sprites[i] != null) {
				sprites[i].color = whichColor;
			}
		}
	}
	public void setSpeed(float whatSpeed) {
		if(myAnimator.speed != whatSpeed) {
			myAnimator.speed = whatSpeed;
		}
	}
}
