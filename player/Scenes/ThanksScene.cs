using System.Linq;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The thanks scene: an orthographic camera, ThanksSequence with its nine lines (the first four
	/// rise into place), the background it fades away and the fader, which starts black.
	/// </summary>
	public static class ThanksScene
	{
		// The scene's own wording is not in the scripts: plain placeholders stand for its nine lines.
		static readonly string[] lines = Enumerable.Range(1, 9).Select(i => "Thank-you line " + i).ToArray();

		public static void Build()
		{
			Camera cam = SceneKit.Make<Camera>("Main Camera", null, new Vector3(0f, 0f, -10f));
			cam.tag = "MainCamera";

			ThanksSequence thanks = SceneKit.Make<ThanksSequence>("ThanksSequence");
			thanks.theCamera = cam;
			thanks.text = new ThanksSequence.TextDef[lines.Length];
			for (int i = 0; i < lines.Length; i++)
			{
				float y = i < 2 ? 1.5f - i : i < 4 ? 1.5f - (i - 2) : i == 7 ? 2f : 1f - (i - 4);
				TextMesh mesh = SceneKit.Make<TextMesh>("thanksLine" + i, null, new Vector3(0f, i == 8 ? 0f : y, 0f));
				mesh.text = lines[i];
				thanks.text[i] = new ThanksSequence.TextDef { myTextMesh = mesh, myTransform = mesh.transform, risesUp = i < 4 };
			}
			thanks.theBackground = SceneKit.Make<SpriteRenderer>("theBackground", null, new Vector3(0f, 0f, 1f));
			thanks.fader = SceneKit.Make<SpriteRenderer>("fader", cam.transform, new Vector3(0f, 0f, 1f));
			thanks.fader.material.color = new Color(0f, 0f, 0f, 1f);
		}
	}
}
