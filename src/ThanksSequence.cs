/*
 * Plays a timed credits sequence. Awake hides all texts, lowers the rising ones and widens the
 * orthographic camera on narrow screens. Update then fades the fader, moves each text toward its
 * show state, and advances a step machine that toggles texts, fades the background, fades to black
 * and loads the main menu. The steps address text[0] through text[8], so the array needs nine
 * entries.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ThanksSequence : MonoBehaviour {

[System.Serializable]
	public class TextDef {
		public TextMesh myTextMesh;
		public bool show;
		public Transform myTransform;
		public Vector3 showPosition;
		public bool risesUp;
	}
	public Camera theCamera;
	public bool fade;
	public Renderer fader;
	public int sequenceStep;
	public float sequenceTime;
	
	public bool showBackground;
	
	public TextDef[] text;
	
	public SpriteRenderer theBackground;
	// Use this for initialization
	void Awake () {
		for(int i = 0; i < text.Length; i++) {
			if(text[i].risesUp) {
				// Keeps the placed position as the target and starts 0.65 units lower, so
				// animateText eases the text up into place.
				text[i].showPosition = text[i].myTransform.position;
				text[i].myTransform.position -= new Vector3(0, 0.65f, 0);
			}
			text[i].myTextMesh.color = new Color(text[i].myTextMesh.color.r, text[i].myTextMesh.color.g, text[i].myTextMesh.color.b, 0);
		}
		
		// The result is how far the aspect ratio falls short of 16:9. Ratios within 0.01 count as
		// 16:9, and wider screens give a negative value that leaves the camera alone.
		float screenRatio = ((float)Screen.width) / ((float)Screen.height);
		float wideOffCenter = (screenRatio - 1.7777778f) * -1;
		if(wideOffCenter < 0.01f && wideOffCenter > -0.01f) {
			wideOffCenter = 0;
		}
		if(wideOffCenter > 0) {
			// The value is scaled and capped at 1, adding up to 1.7 to size 5. For 4:3,
			// 0.4444/0.4447 is about 1.0, giving size about 6.7.
			wideOffCenter /= 0.4446768f;
			if(wideOffCenter > 1) {
				wideOffCenter = 1;
			}
			theCamera.orthographicSize = 5f + (1.70f*wideOffCenter);
		}
	}
	
	// Update is called once per frame
	void Update () {
		faderAnimation();
		animateText();
		sequence();
	}
	void faderAnimation() {
		
		if(fade) {
			if(!fader.enabled) {
				fader.enabled = true;
			}
			if(fader.material.color.a < 1) {
				float tempAlpha = fader.material.color.a;
				// Fades in to black at 0.5 per second (two seconds) and out at 1 per second; the
				// renderer switches off once fully clear.
				tempAlpha += Time.deltaTime * 0.5f;
				fader.material.color = new Color(0,0,0,tempAlpha);
			}

		} else {
			if(fader.material.color.a > 0) {
				float tempAlpha = fader.material.color.a;
				tempAlpha -= Time.deltaTime;
				fader.material.color = new Color(0,0,0,tempAlpha);
				if(fader.material.color.a <= 0) {
					fader.enabled = false;
				}
			}
		}
	}
	void sequence() {
		// Each step waits its own delay after the previous step, resets the timer and advances by
		// one, so at most one step fires per frame. The delays total about 34.9 seconds before the
		// scene loads.
		sequenceTime += Time.deltaTime;
		
		if(sequenceStep == 0 && sequenceTime > 1.0f) {
			sequenceTime = 0;
			sequenceStep++;
			text[0].show = true;
		}
		else if(sequenceStep == 1 && sequenceTime > 1.0f) {
			sequenceTime = 0;
			sequenceStep++;
			text[1].show = true;
		}
		else if(sequenceStep == 2 && sequenceTime > 5.0f) {
			sequenceTime = 0;
			sequenceStep++;
			text[0].show = false;
			text[1].show = false;
		}
		else if(sequenceStep == 3 && sequenceTime > 2.0f) {
			sequenceTime = 0;
			sequenceStep++;
			text[2].show = true;
		}
		else if(sequenceStep == 4 && sequenceTime > 2.5f) {
			sequenceTime = 0;
			sequenceStep++;
			text[3].show = true;
		}
		else if(sequenceStep == 5 && sequenceTime > 3f) {
			sequenceTime = 0;
			sequenceStep++;
			text[2].show = false;
			text[3].show = false;
		}
		else if(sequenceStep == 6 && sequenceTime > 2f) {
			sequenceTime = 0;
			sequenceStep++;
			// text[7] appears first, then texts 4, 5 and 6 follow 0.7 seconds apart.
			text[7].show = true;
		}
		else if(sequenceStep == 7 && sequenceTime > 0.7f) {
			sequenceTime = 0;
			sequenceStep++;
			text[4].show = true;
		}
		else if(sequenceStep == 8 && sequenceTime > 0.7f) {
			sequenceTime = 0;
			sequenceStep++;
			text[5].show = true;
		}
		else if(sequenceStep == 9 && sequenceTime > 0.7f) {
			sequenceTime = 0;
			sequenceStep++;
			text[6].show = true;
		}
		else if(sequenceStep == 10 && sequenceTime > 5.0f) {
			sequenceTime = 0;
			sequenceStep++;
			text[4].show = false;
			text[5].show = false;
			text[6].show = false;
			text[7].show = false;
		}
		else if(sequenceStep == 11 && sequenceTime > 2f) {
			sequenceTime = 0;
			sequenceStep++;
			showBackground = true;
		}
		else if(sequenceStep == 12 && sequenceTime > 1f) {
			sequenceTime = 0;
			sequenceStep++;
			text[8].show = true;
		}
		else if(sequenceStep == 13 && sequenceTime > 6f) {
			sequenceTime = 0;
			sequenceStep++;
			fade = true;
		}
		else if(sequenceStep == 14 && sequenceTime > 2.3f) {
 			sequenceTime = 0;
			// Moving past step 14 leaves no branch to match afterwards.
			sequenceStep++;
			SceneManager.LoadScene("mainmenu");
		}
	}
	void animateText() {
		for(int i = 0; i < text.Length; i++) {
			if(text[i].show) {
				// Texts fade in at 1 per second but out at 0.5 per second, so hiding takes two
				// seconds; alpha stays in 0..1. Rising texts ease up only while shown, closing
				// 7·deltaTime of the gap per frame.
				float alpha = text[i].myTextMesh.color.a;
				alpha += 1*Time.deltaTime;
				if(alpha > 1) {
					alpha = 1;
				}
				text[i].myTextMesh.color = new Color(text[i].myTextMesh.color.r, text[i].myTextMesh.color.g, text[i].myTextMesh.color.b, alpha);
				if(text[i].risesUp) {
					text[i].myTransform.position = Vector3.Lerp(text[i].myTransform.position, text[i].showPosition, Time.deltaTime*7);
				}
			}
			if(!text[i].show) {
				if(text[i].myTextMesh.color.a > 0) {
					float alpha = text[i].myTextMesh.color.a;
					alpha -= 0.5f*Time.deltaTime;
					if(alpha < 0) {
						alpha = 0;
					}
					text[i].myTextMesh.color = new Color(text[i].myTextMesh.color.r, text[i].myTextMesh.color.g, text[i].myTextMesh.color.b, alpha);
				}
			}
		}
		// Setting this flag lowers the sprite's alpha to 0 at 1 per second, one second from full
		// opacity.
		if(showBackground) {
			float alpha = theBackground.color.a;
			alpha -= 1*Time.deltaTime;
			if(alpha < 0) {
				alpha = 0;
			}
			theBackground.color = new Color(theBackground.color.r, theBackground.color.g, theBackground.color.b, alpha);
		}
	}
}
