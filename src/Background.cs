/*
 * Scrolls the foreground against the camera for parallax and fades the backdrop sprites between
 * white and a dim grey. rends[0] leads the fade and the rest copy its color.
 */
using UnityEngine;

public class Background : Photon.MonoBehaviour {


	public SpriteRenderer[] rends;
	public Transform foreground;
	public Transform theCamera;
	public bool dim;
	Color dimColor;
	float dimFactor = 0.4f;
	
	void Awake () {
		dimColor = new Color(dimFactor, dimFactor, dimFactor, 1f);
		theCamera = GameObject.Find("Main Camera").transform;
	}
	void LateUpdate () {
		// A camera x of 10 puts the foreground at x -2.
		foreground.position = new Vector3(theCamera.position.x*-0.2f, foreground.position.y, foreground.position.z);
		if (dim==true) {
			if (rends[0].color.r>dimFactor) {
				// Dividing deltaTime by timeScale cancels game-time scaling, so the fade keeps its
				// pace in slow motion. The color snaps once within 0.01 because Lerp only
				// approaches its goal.
				rends[0].color = Color.Lerp(rends[0].color, dimColor, Time.deltaTime*7f / Time.timeScale);
				if (rends[0].color.r <=dimFactor+0.01f) {
					rends[0].color = dimColor;
				}
			}
			for (int q = 1; q < rends.Length; q++) {
				rends[q].color = rends[0].color;
			}
		}
		else if (dim==false) {

			if (rends[0].color.r<1f) {
				rends[0].color = Color.Lerp(rends[0].color, Color.white, Time.deltaTime*4f / Time.timeScale);
				if (rends[0].color.r >=0.99) {
					rends[0].color = Color.white;
				}
			}
			for (int q = 1; q < rends.Length; q++) {
				rends[q].color = rends[0].color;
			}
		}
	}

	public void netDestroy () {
		PhotonNetwork.Destroy(this.photonView);
	}
}
