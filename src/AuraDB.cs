/*
 * Holds each aura's settings. Actor reads entry q for its own auras[q], so the two orders must
 * match.
 */
using UnityEngine;

public class AuraDB : MonoBehaviour {


	[System.Serializable]
	public class aura {
		public string name;
		public ColorMode colorMode;
		public Color color;
		public int colorPriority;
		public float duration;
		public bool DoT;
		public bool HoT;
		public float magnitude;
		public float maxStacks;
	}
	public aura[] auras;
}
