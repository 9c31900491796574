/*
 * Fades and slides a save slot panel in or out each frame according to visible. It also
 * cross-fades the text meshes by savePresent: text 0 shows for an empty slot, texts 1 and 2 for a
 * filled one. flashMe makes the glow opaque, and Update fades it back in both states.
 */
using UnityEngine;

public class SaveSlotDisplay : MonoBehaviour {

	public SpriteRenderer myGlow;
	public bool visible;
	public SpriteRenderer myRenderer;
	public Renderer nameField;
	public Transform myTransform;
	public TextMesh[] textMeshes;
	public bool savePresent;
	
	// Update is called once per frame
	void Update () {
		if(visible) {
			// Alpha moves linearly at 2 per second, so a full fade takes half a second. Color does
			// not clamp, so one frame's step can pass 1 or 0 before these checks stop it.
			if(myRenderer.color.a < 1) {
				// RGB is forced to white here, while the texts and glow keep their own RGB.
				myRenderer.color = new Color(1f, 1f, 1f, myRenderer.color.a+(Time.deltaTime*2.0f));
			}
			if(myTransform.position.y != 0.56) {
				// Eases y by 10·deltaTime of the gap per frame; from -0.5 at 60 fps the first step
				// covers about 0.18.
				myTransform.position = new Vector3(myTransform.position.x, Mathf.Lerp(myTransform.position.y, 0.56f, Time.deltaTime*10.0f), myTransform.position.z);
			}
			if(!savePresent && textMeshes[0].color.a < 1) {
				textMeshes[0].color = new Color(textMeshes[0].color.r, textMeshes[0].color.g, textMeshes[0].color.b, textMeshes[0].color.a+(Time.deltaTime*2));
			}
			if(!savePresent && textMeshes[1].color.a > 0) {
				textMeshes[1].color = new Color(textMeshes[1].color.r, textMeshes[1].color.g, textMeshes[1].color.b, textMeshes[1].color.a-(Time.deltaTime*2));
			}
			if(!savePresent && textMeshes[2].color.a > 0) {
				textMeshes[2].color = new Color(textMeshes[2].color.r, textMeshes[2].color.g, textMeshes[2].color.b, textMeshes[2].color.a-(Time.deltaTime*2));
			}
			if(savePresent && textMeshes[0].color.a > 0) {
				textMeshes[0].color = new Color(textMeshes[0].color.r, textMeshes[0].color.g, textMeshes[0].color.b, textMeshes[0].color.a-(Time.deltaTime*2));
			}
			if(savePresent && textMeshes[1].color.a < 1) {
				textMeshes[1].color = new Color(textMeshes[1].color.r, textMeshes[1].color.g, textMeshes[1].color.b, textMeshes[1].color.a+(Time.deltaTime*2));
			}
			if(savePresent && textMeshes[2].color.a < 1) {
				textMeshes[2].color = new Color(textMeshes[2].color.r, textMeshes[2].color.g, textMeshes[2].color.b, textMeshes[2].color.a+(Time.deltaTime*2));
			}
			if(myGlow.color.a > 0) {
				myGlow.color = new Color(myGlow.color.r, myGlow.color.g, myGlow.color.b, myGlow.color.a-(Time.deltaTime*2));
			}
		}
		else if(!visible) {
			if(myRenderer.color.a > 0) {
				myRenderer.color = new Color(1f, 1f, 1f, myRenderer.color.a-(Time.deltaTime*2.0f));
			}
			if(myTransform.position.y != -0.5f) {
				// Hidden slots sink toward y -0.5 at the same easing rate.
				myTransform.position = new Vector3(myTransform.position.x, Mathf.Lerp(myTransform.position.y, -0.5f, Time.deltaTime*10.0f), myTransform.position.z);
			}
			if(textMeshes[0].color.a > 0) {
				textMeshes[0].color = new Color(textMeshes[0].color.r, textMeshes[0].color.g, textMeshes[0].color.b, textMeshes[0].color.a-(Time.deltaTime*2));
			}
			if(textMeshes[1].color.a > 0) {
				textMeshes[1].color = new Color(textMeshes[1].color.r, textMeshes[1].color.g, textMeshes[1].color.b, textMeshes[1].color.a-(Time.deltaTime*2));
			}
			if(textMeshes[2].color.a > 0) {
				textMeshes[2].color = new Color(textMeshes[2].color.r, textMeshes[2].color.g, textMeshes[2].color.b, textMeshes[2].color.a-(Time.deltaTime*2));
			}
			if(myGlow.color.a > 0) {
				myGlow.color = new Color(myGlow.color.r, myGlow.color.g, myGlow.color.b, myGlow.color.a-(Time.deltaTime*2));
			}
		}
	}
	public void flashMe() {
		// Only alpha changes; Update then fades the glow at 2 per second, so a flash lasts about
		// half a second.
		myGlow.color = new Color(myGlow.color.r, myGlow.color.g, myGlow.color.b, 1);
	}
}
