/*
 * Copies a linked actor's health bar onto a party portrait each frame, tints the portrait by the
 * actor's state, and shows a spinning ring and background while MotherBrain's selected hero is
 * that actor. Update runs three steps in order: bar sync and tint, selection display, then a
 * one-time death flag.
 */
using UnityEngine;

public class PartyFrame : MonoBehaviour {
	public Transform myTransform;
	public SpriteRenderer portrait;
	public SpriteRenderer ring;
	public Transform ringTran;
	public SpriteRenderer BG;

	public SpriteRenderer[] healthBarRend;
	public Transform[] healthBarTran;
	public Actor linkedActor;
	public MotherBrain motherBrain;
	bool dead;
	/// <summary>
	/// Subtracted from the actor's color for non-controllable actors; its alpha is zero, so only
	/// RGB darkens, e.g. white becomes 0.875 grey at full alpha.
	/// </summary>
	private Color dimColor = new Color(0.125f, 0.125f, 0.125f, 0);
	public void deselect(){
		BG.enabled = false;
		ring.enabled = false;
	}
	/// <summary>
	/// Moves the frame to y 1000 and disables Update, so syncing stops; nothing here turns it back
	/// on.
	/// </summary>
	public void hide(){
		myTransform.position = new Vector3(0,1000,0);
		enabled = false;
	}
	// Update is called once per frame
	void Update () {

		//need healthbar data
		if(linkedActor != null && linkedActor.myHealthBar != null ) {//uses actor health bar instead, and then dims the portrait 
			// Only x scale is copied, so the frame's bars keep their own height. Transform 0
			// follows the main bar and transform 1 the under bar.
			if(healthBarTran[0].localScale.x != linkedActor.myHealthBar.mainBarTran.localScale.x) {
				healthBarTran[0].localScale = new Vector3 (linkedActor.myHealthBar.mainBarTran.localScale.x, healthBarTran[0].localScale.y, healthBarTran[0].localScale.z);
			}
			if(healthBarTran[1].localScale.x != linkedActor.myHealthBar.underBarTran.localScale.x) {
				healthBarTran[1].localScale = new Vector3 (linkedActor.myHealthBar.underBarTran.localScale.x, healthBarTran[1].localScale.y, healthBarTran[1].localScale.z);
			}
			// Renderer indices differ from transforms: renderer 1 takes the main bar color, 2 the
			// under bar, 0 the frame.
			if(healthBarRend[1].color != linkedActor.myHealthBar.mainBar.color) {
				healthBarRend[1].color = linkedActor.myHealthBar.mainBar.color;
			}
			if(healthBarRend[2].color != linkedActor.myHealthBar.underBar.color) {
				healthBarRend[2].color = linkedActor.myHealthBar.underBar.color;
			}
			if(healthBarRend[0].color != linkedActor.myHealthBar.frame.color) {
				healthBarRend[0].color = linkedActor.myHealthBar.frame.color;
			}
			//dim portraits
			if(linkedActor.health <= 0 && portrait.color != new Color(0.23f, 0.00f, 0.00f) ) {
				portrait.color = new Color(0.23f, 0.00f, 0.00f);
			}
			else if (linkedActor.health > 0) {
			  if(linkedActor.controllable) {
				if(portrait.color != linkedActor.actualColor) {
					portrait.color = linkedActor.actualColor;
				}
			   } else if(!linkedActor.controllable && portrait.color != linkedActor.actualColor-dimColor) {
				  portrait.color = linkedActor.actualColor-dimColor;
			  }
			}
		}
		if(motherBrain != null) {
				// If no hero is selected and no actor is linked, both sides are null and the ring
				// shows.
				if(motherBrain.selectedHero == linkedActor) {
				if(!ring.enabled) {
					ring.enabled = true;
				}
				if(!BG.enabled) {
					BG.enabled = true;
				}
				// Turns the ring clockwise at 65 degrees per second while selected.
				ringTran.Rotate(new Vector3(0, 0, -65 * Time.deltaTime), Space.Self); 
			} else {
				if(ring.enabled) {
					ring.enabled = false;
				}
				if(BG.enabled) {
					BG.enabled = false;
				}
			}
		}
		//check for death
		if(linkedActor != null && linkedActor.health <= 0 && !dead) {
			dead = true;
			gameObject.layer = 13;
		}
	}
}
