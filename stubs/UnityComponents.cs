// Stand-in for Unity's built-in components and assets: renderers, TextMesh, Material, Sprite,
// Texture2D, Animator, AudioSource, ParticleSystem, Camera, Collider and Physics.Raycast.
// They keep their state; nothing is drawn or heard. Bounds come from the object's scale
// (a sprite or collider is one unit at scale 1; a TextMesh is a plain width per character).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object { }
	public class Texture2D : Object { }
	public class AudioClip : Object { public float length { get; set; } }

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public Vector2 mainTextureOffset { get; set; }
		public Material() { }
		public Material(Material source) { color = source.color; name = source.name; }
	}

	public class Renderer : Component
	{
		Material materialValue;
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		Material sharedMaterial { get { return materialValue ?? (materialValue = new Material()); } set { materialValue = value; } }
		public Material material
		{
			get { if (!ownMaterial) { materialValue = new Material(sharedMaterial); ownMaterial = true; } return materialValue; }
			set { materialValue = value; ownMaterial = true; }
		}
		bool ownMaterial;

		public Bounds bounds
		{
			get
			{
				TextMesh text = GetComponent<TextMesh>();
				Vector3 size = transform.lossyScale;
				if (text == null) return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
				// As wide as its longest line, as tall as its lines.
				string[] lines = text.text.Split('\n');
				int longest = 0;
				foreach (string line in lines) longest = System.Math.Max(longest, line.Length);
				float width = longest * TextMesh.CharacterWidth * text.characterSize * Mathf.Abs(size.x);
				float height = TextMesh.CharacterWidth * 2f * lines.Length * text.characterSize * Mathf.Abs(size.y);
				return new Bounds(transform.position + new Vector3(width * 0.5f, 0f, 0f), new Vector3(width, height, 0f));
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component
	{
		/// <summary>The width of one character at characterSize 1, in world units.</summary>
		public const float CharacterWidth = 0.1f;
		public string text { get; set; } = string.Empty;
		public Color color { get; set; } = Color.white;
		public float characterSize { get; set; } = 1f;
	}

	public class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;
		public string playing { get; private set; } = string.Empty;
		public void Play(string stateName) { playing = stateName; }
		/// <summary>
		/// The layer and normalizedTime arguments are ignored here, while Unity starts the state on
		/// that layer at that point of its timeline.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) { playing = stateName; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Plays nothing here, while Unity plays the clip once at the source's volume times
		/// volumeScale.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	/// <summary>Nothing is drawn here, so there is no screen to capture.</summary>
	public static class ScreenCapture
	{
		/// <summary>
		/// No file is written, whereas Unity saves a PNG of the screen under filename.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize) { }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		/// <summary>The nearest enabled collider on a layer in the mask that the ray crosses.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			float best = float.MaxValue;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				// The ray is tested against the axis-aligned bounds box, not the collider's own
				// shape as in Unity, so a rotated or non-box collider is hit wherever its box is.
				if (c.bounds.IntersectRay(ray, out float d) && d <= maxDistance && d < best)
				{
					best = d;
					hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(d), distance = d };
				}
			}
			return hitInfo.collider != null;
		}
		/// <summary>
		/// This overload covers all layers, Ignore Raycast included; Unity's overload without a
		/// mask uses Physics.DefaultRaycastLayers, which leaves that layer out.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, ~0); }
	}

	public class Camera : Behaviour
	{
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;

		public static Camera main
		{
			get
			{
				// Disabled cameras count here, while Unity's Camera.main gives only an enabled
				// camera tagged MainCamera.
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>Viewport (0..1) plus distance along forward to a world point.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			float halfH = orthographic ? orthographicSize : p.z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 local = new Vector3((p.x * 2f - 1f) * halfH * aspect, (p.y * 2f - 1f) * halfH, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float halfH = orthographic ? orthographicSize : local.z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(local.x / (halfH * aspect) * 0.5f + 0.5f, local.y / halfH * 0.5f + 0.5f, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 v = WorldToViewportPoint(w);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			if (orthographic) return new Ray(near, transform.forward);
			return new Ray(transform.position, (near - transform.position).normalized);
		}
	}
}

namespace UnityEngine.UI
{
	/// <summary>Four scripts import this namespace and use nothing in it.</summary>
	internal static class NamespaceMarker { }
}

namespace UnityEngine.PostProcessing
{
	// Stand-in for the post-processing stack v1's profile: only the bloom intensity is read and set.
	public class PostProcessingProfile : Object
	{
		public BloomModel bloom = new BloomModel();
	}
	public class BloomModel
	{
		public Settings settings = new Settings();
		public struct BloomSettings { public float intensity; }
		public struct Settings { public BloomSettings bloom; }
	}
}
