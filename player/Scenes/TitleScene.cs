/*
 * Builds the title scene in one pass: a perspective camera, the TitleSequence with its three layer
 * masks, three save slots, the bottom and file-edit button rows, and an options panel of three
 * sliders plus three option buttons. Button object names matter, since the buttons are found by
 * name, and each sits on the layer whose mask TitleSequence is given. The bottomText array is
 * given its texts only after SceneKit.Wire runs on the TitleSequence, and the fade-in setup comes
 * last so it covers every text made before it.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The title scene: a perspective camera, TitleSequence, the three save slots and the buttons
	/// its input tests by name, each on the layer of the mask it casts against.
	/// </summary>
	public static class TitleScene
	{
		/// <summary>
		/// Layer 5 is the engine's built-in UI layer. The other two layers keep the file-menu and
		/// slider buttons under separate masks.
		/// </summary>
		public const int UILayer = 5, FileMenuLayer = 8, SliderLayer = 9;

		public static void Build()
		{
			Camera cam = SceneKit.Make<Camera>("Main Camera");
			// Cameras from SceneKit.Make are switched here to perspective, which the other scenes
			// do not do.
			cam.orthographic = false;
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0f, 2.7f, -10f);

			TitleSequence title = SceneKit.Make<TitleSequence>("TitleSequence");
			title.cameraLens = cam;
			title.UImask = SceneKit.Mask(UILayer);
			title.FileMenuMask = SceneKit.Mask(FileMenuLayer);
			title.sliderMask = SceneKit.Mask(SliderLayer);
			title.bottomDisplayPosition = 0f;
			title.showArrows = new bool[3];

			title.saveSlots = new SaveSlotDisplay[3];
			for (int i = 0; i < 3; i++)
			{
				// Slots sit at x = -4.5, 0 and 4.5, 4.5 apart, so slot i + 1 is named SaveSlot1 to
				// SaveSlot3.
				SaveSlotDisplay slot = SceneKit.Make<SaveSlotDisplay>("SaveSlotDisplay" + (i + 1), null, new Vector3(-4.5f + 4.5f * i, -0.5f, 0f));
				slot.textMeshes = new TextMesh[3];
				// Each slot's three texts stack downward at local y 2.5, 2.0 and 1.5. Text 1 is
				// the larger name field.
				for (int t = 0; t < 3; t++) slot.textMeshes[t] = SceneKit.Make<TextMesh>("SlotText" + (i + 1) + "_" + t, slot.transform, new Vector3(0f, 2.5f - 0.5f * t, 0f));
				slot.textMeshes[0].text = "New Game";
				slot.textMeshes[1].characterSize = 2.5f;
				slot.nameField = slot.textMeshes[1].GetComponent<MeshRenderer>();
				slot.myRenderer = slot.gameObject.AddComponent<SpriteRenderer>();
				slot.myRenderer.color = new Color(1f, 1f, 1f, 0f);
				// The slot's button sits at the height of its top text, 2.5 above the slot, and is
				// parented to the slot.
				SceneKit.Button("SaveSlot" + (i + 1), UILayer, slot.transform.position + new Vector3(0f, 2.5f, 0f), slot.transform, 4f);
				SceneKit.Wire(slot);
				title.saveSlots[i] = slot;
			}

			title.bottomTextGroup = SceneKit.Make("bottomTextGroup", title.transform, new Vector3(0f, -1.5f, 0f)).transform;
			SceneKit.Button("FileManage", UILayer, new Vector3(-3f, -1.5f, 0f), title.bottomTextGroup);
			SceneKit.Button("Options", UILayer, new Vector3(3f, -1.5f, 0f), title.bottomTextGroup);

			title.fileEditGroup = SceneKit.Make("fileEditGroup", title.transform, new Vector3(0f, -1.5f, 0f)).transform;
			string[] fileButtons = { "Copy", "Delete", "Upload", "Download", "Back" };
			for (int i = 0; i < fileButtons.Length; i++)
				SceneKit.Button(fileButtons[i], FileMenuLayer, new Vector3(-5f + 2.5f * i, -1.5f, 0f), title.fileEditGroup);

			title.optionsGroup = SceneKit.Make("optionsGroup", title.transform, new Vector3(0f, 3.2f, 0f)).transform;
			title.optionHandles = new Transform[3];
			// Each mapping spreads its stops from x -1.56 to 1.56. For Music, v = 0.1 gives -1.56
			// + 0.312 = -1.248, and v = 1 gives 1.56, so stops are 0.312 apart.
			Slider(title, 0, "Music", 1f, new float[] { 0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1f }, v => -1.56f + v * 10f * 0.312f);
			// SFX stops go only to 0.8, so the factor is 12.5 instead of 10. That still puts 0.8
			// at 1.56, with 0.1 steps 0.39 apart.
			Slider(title, 1, "SFX", 0f, new float[] { 0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f }, v => -1.56f + v * 12.5f * 0.312f);
			// Difficulty spans -3 to 3 at 0.52 apart, centred on x = 0 (for example, -3 gives
			// -1.56).
			Slider(title, 2, "Difficulty", -1f, new float[] { -3f, -2f, -1f, 0f, 1f, 2f, 3f }, v => v * 0.52f);
			string[] optionButtons = { "regionButton", "textSpeedButton", "UIbutton" };
			for (int i = 0; i < optionButtons.Length; i++)
				SceneKit.Button(optionButtons[i], FileMenuLayer, title.optionsGroup.position + new Vector3(4.5f, 1f - i, 0f), title.optionsGroup, 0.8f);
			title.optionsText = new TextMesh[9];
			for (int i = 0; i < title.optionsText.Length; i++)
				title.optionsText[i] = SceneKit.Make<TextMesh>("optionsText" + i, title.optionsGroup, new Vector3(-5f, 1.5f - 0.4f * i, 0f));
			string[] labels = { "Music", "SFX", "Difficulty", "Region", "", "Text speed", "", "UI style", "" };
			for (int i = 0; i < labels.Length; i++) title.optionsText[i].text = labels[i];

			// bottomText is indexed up to 6 just below, so it needs at least seven entries by
			// then.
			SceneKit.Wire(title, new Dictionary<string, int> { { "arrowSprites", 3 }, { "audioClips", 4 }, { "optionsSprites", 4 }, { "bottomText", 7 }, { "bottomIcons", 7 } }, "DB");
			title.bottomText[0].text = "File management";
			title.bottomText[1].text = "Options";
			title.bottomText[2].text = "Copy";
			title.bottomText[3].text = "Delete";
			title.bottomText[6].text = "Back";
			// What fades in starts transparent, as the scene holds it.
			foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>()) t.color = new Color(1f, 1f, 1f, 0f);
			foreach (SpriteRenderer r in title.optionsSprites) r.color = new Color(1f, 1f, 1f, 0f);
		}

		/// <summary>A slider row: stops named by their value under a parent named for the setting.</summary>
		static void Slider(TitleSequence title, int index, string name, float y, float[] values, System.Func<float, float> x)
		{
			// Rows sit at local y 1, 0 and -1 under the options group, and each row is named for
			// its setting, so a stop can be named as "Music/0.5".
			Transform row = SceneKit.Make(name, title.optionsGroup, new Vector3(0f, y, 0f)).transform;
			foreach (float v in values)
				SceneKit.Button(v.ToString(CultureInfo.InvariantCulture), SliderLayer, row.position + new Vector3(x(v), 0f, 0f), row, 0.25f);
			// The handle starts on the first stop, 0.1 nearer the camera than the stops.
			title.optionHandles[index] = SceneKit.Make("handle", row, new Vector3(x(values[0]), 0f, -0.1f)).transform;
		}
	}
}
