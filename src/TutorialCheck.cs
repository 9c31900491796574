/*
 * Runs the first screen that asks whether to play the tutorial. One progress timer drives the
 * intro, sliding in and fading up the welcome text, the question and then the two buttons. A press
 * on Continue or Skip fades the screen to black and restarts the timer at 10. At 12 the scene
 * changes, and Continue first writes a tutorial party and quest into the shared Database.
 */
using UnityEngine;

public class TutorialCheck: MonoBehaviour {
	public TextMesh[] textMeshes;
	public Transform[] trans;
	public Vector3 welcomeTarget;
	public Vector3 questionTarget;
	public SpriteRenderer[] buttons;
	public Vector3 skipTarget;
	public Vector3 continueTarget;
	public Database DB;
	public int buttonStatus;
	public float progress;
	public Camera cameraLens;
	public bool fingerAlreadyDown;
	private RaycastHit hit;
	private Ray ray;
	public LayerMask UImask;
	public bool fade;
	public Renderer fader;
	public AudioSource theSpeaker;
	public AudioClip[] audioClips;
	void Awake () {
		GameObject databaseobj = GameObject.Find("DATABASE");
		if (databaseobj != null){
			DB=databaseobj.GetComponent<Database>();
		}
	}

	void Update () {
		// Advances only below 3 and from 10 on, so the intro plays and then holds until a press
		// sets progress to 10, leaving two seconds before the check at 12.
		if (progress<3 || progress>=10){progress+=Time.deltaTime;}
		if (progress>0.2f){
			// Lerping by 8 times deltaTime covers a fixed share of the remaining distance each
			// frame, so the text eases in while alpha rises 1 per second.
			trans[0].position=Vector3.Lerp(trans[0].position,welcomeTarget,8*Time.deltaTime);
			if (textMeshes[0].color.a<1){
				float alpha=textMeshes[0].color.a+Time.deltaTime;
				if (alpha>1){alpha=1;}
				textMeshes[0].color=new Color(textMeshes[0].color.r,textMeshes[0].color.g,textMeshes[0].color.b,alpha);
			}
		}
		if (progress>1.2f){
			trans[1].position=Vector3.Lerp(trans[1].position,questionTarget,8*Time.deltaTime);
			if (textMeshes[1].color.a<1){
				float alpha=textMeshes[1].color.a+Time.deltaTime;
				if (alpha>1){alpha=1;}
				textMeshes[1].color=new Color(textMeshes[1].color.r,textMeshes[1].color.g,textMeshes[1].color.b,alpha);
			}
		}
		if (progress>1.7f){
			trans[2].position=Vector3.Lerp(trans[2].position,skipTarget,8*Time.deltaTime);
			trans[3].position=Vector3.Lerp(trans[3].position,continueTarget,8*Time.deltaTime);
			if (buttons[0].color.a<1){
				float alpha=buttons[0].color.a+Time.deltaTime;
				if (alpha>1){alpha=1;}
				buttons[0].color=new Color(buttons[0].color.r,buttons[0].color.g,buttons[0].color.b,alpha);
				buttons[1].color=buttons[0].color;
			}
		}
		// buttons[2] and buttons[3] are press flashes: input sets one to full alpha and these
		// blocks fade it out at 2 per second, about half a second.
		if (buttons[2].color.a>0){
			float alpha=buttons[2].color.a-Time.deltaTime*2;
			if (alpha<0){alpha=0;}
			buttons[2].color=new Color(1,1,1,alpha);
		}
		if (buttons[3].color.a>0){
			float alpha=buttons[3].color.a-Time.deltaTime*2;
			if (alpha<0){alpha=0;}
			buttons[3].color=new Color(1,1,1,alpha);
		}
		if (progress>=12){
			if (buttonStatus==1){Application.LoadLevel("mainmenu");}
			else{
				DB.tutorialMode=true;
                DB.activeParty[0]=heroID.Mint;
                DB.activeParty[1]=heroID.Cedric;
                DB.activeParty[2]=heroID.empty;
                DB.activeParty[3]=heroID.empty;
                DB.activeZone=0;
                DB.activeQuest=0;
				DB.monsterLevel=1;
				DB.generateTutorial();
                DB.spawningDisabled=true;
				Application.LoadLevel("main");
			}
		}
		input ();
		faderAnimation();
	}

	void input () {
		int fingerCount=0;
		Vector2 touchPosition=new Vector2(0,0);
        if (Application.platform==RuntimePlatform.OSXEditor || Application.platform==RuntimePlatform.WindowsPlayer){
            if (Input.GetMouseButton(0)){fingerCount=1;touchPosition=Input.mousePosition;}
        }else{
			fingerCount = Input.touchCount;
			if (fingerCount>0){touchPosition=Input.GetTouch(0).position;}
        }
		
		// fingerAlreadyDown lets each press cast one ray; it clears only once no finger is down,
		// so holding does not repeat the hit.
		if (fingerCount>0 && !fingerAlreadyDown){
			ray = cameraLens.ScreenPointToRay(touchPosition);		
			fingerAlreadyDown=true;
			// The ray reaches 60 units and hits only layers in UImask; the buttons are told apart
			// by object name.
			if (Physics.Raycast(ray,out hit,60,UImask)){
				if (hit.transform.name=="Continue"){
					PlaySound(0);
					buttons[3].color=new Color(1,1,1,1);
					fader.material.color=new Color(0,0,0,0);
					fade=true;
					progress=10;
					buttonStatus=0;
					DB.tutorialProgress=1;
					// Without a connection, Continue switches Photon to offline mode and creates a
					// local room named offline.
					if (!PhotonNetwork.connected){
						PhotonNetwork.offlineMode=true;
						PhotonNetwork.CreateRoom("offline");
					}

				}else if (hit.transform.name=="Skip"){
					PlaySound(0);
					buttons[2].color=new Color(1,1,1,1);
					fader.material.color=new Color(0,0,0,0);
					fade=true;
					progress=10;
					buttonStatus=1;
					DB.tutorialProgress=-1;
				}

			}

		}else if (fingerCount==0){
			fingerAlreadyDown=false;
		}

	}

	void faderAnimation(){
		if (fade){
			if (!fader.enabled){fader.enabled=true;}
			if (fader.material.color.a<1){
				float curAlpha=fader.material.color.a;
				curAlpha+=Time.deltaTime;
				fader.material.color=new Color(0,0,0,curAlpha);
				
			}
		}else{
			if (fader.material.color.a>0){
				float curAlpha=fader.material.color.a;
				curAlpha-=Time.deltaTime;
				fader.material.color=new Color(0,0,0,curAlpha);
				if (fader.material.color.a<=0){
					fader.enabled=false;
				}
			}
		}
		
	}

	/// <summary>
	/// Volume is master times SFX times 0.85; with them at 1 and 0.5 it plays at 0.425.
	/// </summary>
	void PlaySound(int whichClip)
	{
		theSpeaker.PlayOneShot(audioClips[whichClip],DB.masterVolume*DB.SFXVolume*0.85f);
	}
}
