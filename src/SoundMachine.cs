/*
 * Plays a random clip from an indexed sound entry through MotherBrain, which Start finds once by
 * scene object name.
 */
using UnityEngine;

public class SoundMachine : MonoBehaviour {
	public soundDetails[] mySounds;
	public MotherBrain motherBrain;
	[System.Serializable]
	public class soundDetails {
		public string soundName;
		public AudioClip[] theAudio;
		public Vector2 pitchRange;
		public float theVolume;
	}


	// Use this for initialization
	void Start () {
		if(GameObject.Find("MOTHERBRAIN")) {
			motherBrain = GameObject.Find("MOTHERBRAIN").GetComponent<MotherBrain>();
		}
	}
	public void Play(int whichSound) {
		int soundChosen = 0;
		// The int overload excludes the upper bound, so any clip 0..Length-1 can be picked. Pitch
		// uses the float overload between pitchRange x and y.
		soundChosen = Random.Range(0, mySounds[whichSound].theAudio.Length);
		if(motherBrain) {
			motherBrain.PlaySound(mySounds[whichSound].theAudio[soundChosen], mySounds[whichSound].theVolume, Random.Range(mySounds[whichSound].pitchRange.x, mySounds[whichSound].pitchRange.y));
		}
	}
}
