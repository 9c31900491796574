using UnityEngine;

public class UISlider:MonoBehaviour {
	public bool show;
	public bool show2;
    public float mySpeed=14;
	public Transform myTransform;
	public Vector3 showPosition;
	public Vector3 showPosition2;
	public Vector3 hidePosition;
	public SpriteRenderer myRenderer;
	public bool fade;
	public bool yHide;

    /// <summary>
    /// There is no Update here; the panel moves only on frames where another script calls this.
    /// </summary>
    public void RemoteUpdate()
    {
        if (show){
			// show2 picks the second show position, and it has effect only while show is true.
			if (show2){
				if (myTransform.localPosition!=showPosition2){
					if (yHide){//if we need to take into consideration y positioning when determining whether or not we are still sliding towards target...
						// While still near the hidden height, jump straight to the target x so the
						// rest of the move runs along y.
						if (Mathf.Abs(myTransform.localPosition.y-hidePosition.y)<0.1){
							myTransform.localPosition=new Vector3(showPosition2.x,myTransform.localPosition.y,myTransform.localPosition.z);
						}
					}
					myTransform.localPosition=Vector3.Lerp(myTransform.localPosition,showPosition2,Time.deltaTime*mySpeed);
				}
			}else{
				if (myTransform.localPosition!=showPosition){myTransform.localPosition=Vector3.Lerp(myTransform.localPosition,showPosition,Time.deltaTime*mySpeed);}
			}

			if (fade){
				if (myRenderer.color.a<1){
					float curAlpha=myRenderer.color.a;
					// Fades take 0.25 s at 4 alpha per second. The renderer is disabled at 0 and
					// re-enabled on show.
					curAlpha+=Time.deltaTime*4;
					if (curAlpha>1){curAlpha=1;}
					myRenderer.color=new Color(myRenderer.color.r,myRenderer.color.g,myRenderer.color.b,curAlpha);
				}
				if (!myRenderer.enabled){myRenderer.enabled=true;}
			}
		}else{
			if (myTransform.localPosition!=hidePosition){
				Vector3 target=hidePosition;
				if (yHide){//if we need to take into consideration y positioning when determining whether or not we are still returning towards target...
					// Until y is within 0.1 of the hidden height, keep the current x so the panel
					// retracts along y before moving sideways.
					if (Mathf.Abs(hidePosition.y-myTransform.localPosition.y)>0.1){
						target=new Vector3(myTransform.localPosition.x,hidePosition.y,hidePosition.z);
					}
				}
				myTransform.localPosition=Vector3.Lerp(myTransform.localPosition,target,Time.deltaTime*mySpeed);
			}
			if (fade){
				if (myRenderer.color.a>0){
					float curAlpha=myRenderer.color.a;
					curAlpha-=Time.deltaTime*4;
					if (curAlpha<0){curAlpha=0;}
					myRenderer.color=new Color(myRenderer.color.r,myRenderer.color.g,myRenderer.color.b,curAlpha);
					if (curAlpha<=0){myRenderer.enabled=false;}
				}
			}
		}
	}
}
