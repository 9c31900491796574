using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The tutorial check scene: an orthographic camera, TutorialCheck, the welcome and question
	/// texts and the Skip and Continue buttons (with their press flashes) on the layer of the mask
	/// it casts against, each sliding in from just below its place; the fader starts black.
	/// </summary>
	public static class TutorialCheckScene
	{
		public const int UILayer = 5;

		public static void Build()
		{
			Camera cam = SceneKit.Make<Camera>("Main Camera", null, new Vector3(0f, 0f, -10f));
			cam.tag = "MainCamera";

			TutorialCheck check = SceneKit.Make<TutorialCheck>("TutorialCheck");
			check.cameraLens = cam;
			check.UImask = SceneKit.Mask(UILayer);
			check.welcomeTarget = new Vector3(0f, 2.5f, 0f);
			check.questionTarget = new Vector3(0f, 1f, 0f);
			check.skipTarget = new Vector3(-3f, -2f, 0f);
			check.continueTarget = new Vector3(3f, -2f, 0f);
			Vector3 below = new Vector3(0f, -0.5f, 0f);

			check.textMeshes = new TextMesh[2];
			check.textMeshes[0] = SceneKit.Make<TextMesh>("welcomeText", null, check.welcomeTarget + below);
			check.textMeshes[0].text = "Welcome!";
			check.textMeshes[1] = SceneKit.Make<TextMesh>("questionText", null, check.questionTarget + below);
			check.textMeshes[1].text = "Would you like to play the tutorial?";

			check.buttons = new SpriteRenderer[4];
			GameObject skip = SceneKit.Button("Skip", UILayer, check.skipTarget + below, null, 2f);
			GameObject cont = SceneKit.Button("Continue", UILayer, check.continueTarget + below, null, 2f);
			check.buttons[0] = skip.AddComponent<SpriteRenderer>();
			check.buttons[1] = cont.AddComponent<SpriteRenderer>();
			check.buttons[2] = SceneKit.Make<SpriteRenderer>("skipFlash", skip.transform);
			check.buttons[3] = SceneKit.Make<SpriteRenderer>("continueFlash", cont.transform);
			check.trans = new Transform[] { check.textMeshes[0].transform, check.textMeshes[1].transform, skip.transform, cont.transform };

			// What fades in starts transparent, as the scene holds it.
			foreach (TextMesh t in check.textMeshes) t.color = new Color(1f, 1f, 1f, 0f);
			foreach (SpriteRenderer r in check.buttons) r.color = new Color(1f, 1f, 1f, 0f);

			check.fader = SceneKit.Make<SpriteRenderer>("fader", cam.transform, new Vector3(0f, 0f, 1f));
			check.fader.material.color = new Color(0f, 0f, 0f, 1f);
			SceneKit.Wire(check, new Dictionary<string, int> { { "audioClips", 1 } }, "DB");
		}
	}
}
