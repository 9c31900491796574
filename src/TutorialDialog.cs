/*
 * Types a dialog string out character by character and slides the panel between its shown and
 * hidden positions each frame. changeString restarts the reveal, and textPrint wraps at word
 * boundaries by measuring the rendered text against an edge transform.
 */
using UnityEngine;

public class TutorialDialog: MonoBehaviour {
	public TextMesh descriptionBody;
	public MeshRenderer descriptionBodyRend;
	public Transform scaler;
	int descriptionBodyHead;
	float internalTimer;
	public string descriptionBodyTarget;
	public float textSpeed=80;
	public Transform edge;
	public bool show;
	public Vector3 showPosition;
	public Vector3 hidePosition;
	public float mySpeed=13;
	public Transform myTransform;
	void Update(){
		textPrint();
		showHide();
	}

	public void changeString(string theString){
		descriptionBodyHead=0;
		descriptionBodyTarget=theString;
		descriptionBody.text=string.Empty;
	}

	void textPrint(){
		if (descriptionBodyHead<descriptionBodyTarget.Length){
			// Each character costs one timer unit, so textSpeed is characters per second; at 80
			// and 60 frames per second about 1.3 characters appear per frame.
			internalTimer-=Time.deltaTime*textSpeed;
			while (internalTimer<=0 && descriptionBodyHead<descriptionBodyTarget.Length){
				internalTimer++;

				// At a space, the next word is appended briefly to test the renderer's right edge;
				// if it would cross edge, the space becomes a newline, otherwise the space is
				// kept.
				if (descriptionBodyTarget[descriptionBodyHead].ToString()==" "){
					string holder=descriptionBody.text;
					descriptionBody.text=descriptionBody.text+descriptionBodyTarget[descriptionBodyHead];
					for(int n=descriptionBodyHead+1;n<descriptionBodyTarget.Length;n++){
						if (descriptionBodyTarget[n].ToString()==" "){
							n=descriptionBodyTarget.Length;
						}else{
							descriptionBody.text=descriptionBody.text+descriptionBodyTarget[n];
						}
					}
					if (descriptionBodyRend.bounds.max.x>edge.position.x){
						descriptionBody.text=holder+"\n";
						descriptionBodyHead++;
					}else{
						descriptionBody.text=holder+descriptionBodyTarget[descriptionBodyHead];
						descriptionBodyHead++;
					}
					
				}else{
					descriptionBody.text=descriptionBody.text+descriptionBodyTarget[descriptionBodyHead];
					descriptionBodyHead++;
				}
			}
		}
	
	}

	void showHide(){
		if (show){
			if (myTransform.localPosition!=showPosition){myTransform.localPosition=Vector3.Lerp(myTransform.localPosition,showPosition,Time.deltaTime*mySpeed);}
		}else{
			if (myTransform.localPosition!=hidePosition){myTransform.localPosition=Vector3.Lerp(myTransform.localPosition,hidePosition,Time.deltaTime*mySpeed);}
		}
	}
}
