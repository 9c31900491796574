/*
 * Eases a progress dot's three sprites and its scale toward targets set by the show, grow and
 * cleared flags. Nothing runs by itself: an owner must call RemoteUpdate each frame.
 */
using UnityEngine;

public class ProgressDot : MonoBehaviour {

	public Transform myTransform;
	public GameObject myGO;
	
	public SpriteRenderer blackDot;
	public SpriteRenderer whiteDot;
	public SpriteRenderer whiteRing;
	
	public bool show;
	public bool grow;
	public bool cleared;
	public void RemoteUpdate () {
		if(show) {
			if(blackDot.color.a < 1) {
				// Each Lerp closes 5·deltaTime of the remaining gap, about 8% per frame at 60 fps,
				// so values approach their targets without landing on them exactly.
				blackDot.color = Color.Lerp(blackDot.color, new Color(1.0f, 1.0f, 1.0f, 1.0f), Time.deltaTime*5.0f);
			}
			// Both ring branches fade it out the same way.
			if(cleared && whiteRing.color.a > 0) {
				whiteRing.color =  Color.Lerp ( whiteRing.color, new Color(1.0f, 1.0f, 1.0f, 0.0f), Time.deltaTime*5.0f);
			}
			else if(!cleared && whiteRing.color.a != 0) {
				whiteRing.color =  Color.Lerp ( whiteRing.color, new Color(1.0f, 1.0f, 1.0f, 0.0f), Time.deltaTime*5.0f);
			}
			if(cleared && whiteDot.color.a > 0) {
				whiteDot.color = Color.Lerp(whiteDot.color, new Color(1.0f, 1.0f, 1.0f, 0.0f), Time.deltaTime*5.0f);
			}
			else if(grow && !cleared) {
					if(whiteDot.color.a < 1) {
					whiteDot.color = Color.Lerp(whiteDot.color, new Color(1.0f, 1.0f, 1.0f, 1.0f), Time.deltaTime*5.0f);
				}
			}
			else if(!grow && !cleared) {
				// Because the Lerp only nears 0.65, this exact comparison usually stays true and
				// the step runs every frame.
				if(whiteDot.color.a != 0.65f) {
					whiteDot.color = Color.Lerp(whiteDot.color, new Color(1.0f, 1.0f, 1.0f, 0.65f), Time.deltaTime*5.0f);
				}
			}
		}
		else if(!show) {
			if(blackDot.color.a > 0) {
				blackDot.color = Color.Lerp(blackDot.color, new Color(1.0f, 1.0f, 1.0f, 0.0f), Time.deltaTime*5.0f);
			}
			if(whiteDot.color.a > 0) {
				whiteDot.color = Color.Lerp(whiteDot.color, new Color(1.0f, 1.0f, 1.0f, 0.0f), Time.deltaTime*5.0f);
			}
			if(whiteRing.color.a > 0) {
				whiteRing.color = Color.Lerp(whiteRing.color, new Color(1.0f, 1.0f, 1.0f, 0.0f), Time.deltaTime*5.0f);
			}
		}
		// Scale ignores show: grown dots head to full size, others to half.
		if(grow) {
			if(myTransform.localScale.x != 1) {
				myTransform.localScale = Vector3.Lerp(myTransform.localScale, new Vector3(1,1,1), Time.deltaTime*5.0f);
			}
		}
		else if(!grow) {
			if(myTransform.localScale.x != 0.50f) {
				myTransform.localScale = Vector3.Lerp(myTransform.localScale, new Vector3(0.5f, 0.5f, 0.5f), Time.deltaTime*5.0f);
			}
		}
	}
}
