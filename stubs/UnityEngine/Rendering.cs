// Stand-in for Unity's rendering and audio components (not Unity's own code): they hold state only
// (enabled, material colour and texture, text, clip, volume, playing); nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture
	{
		/// <summary>
		/// The width and height are dropped in this stub, while a Unity Texture2D keeps them as its
		/// size.
		/// </summary>
		public Texture2D(int width, int height) { }
	}
	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture != null ? texture.name : "" };
	}
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}
	public class Shader : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader;
		Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			shader = source.shader;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		internal Material[] mats = { new Material((Shader)null) { name = "Default-Material" } };
		/// <summary>
		/// This stub returns the stored material itself, without cloning it; Unity's
		/// Renderer.material copies a shared material on first read, so edits stay on one renderer.
		/// </summary>
		public Material material { get => mats[0]; set => mats[0] = value; }
		public Material[] materials { get => mats; set => mats = value; }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { public float widthMultiplier = 1f; }
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public float characterSize = 1f;
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public float range = 10f;
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main => Engine.SceneComponents(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
		public float aspect => (float)Screen.width / Screen.height;

		/// <summary>Pixels from the bottom-left; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
			float nx = l.x / (z * t * aspect), ny = l.y / (z * t);
			return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, l.z);
		}
		public Ray ScreenPointToRay(Vector3 sp)
		{
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float nx = sp.x / Screen.width * 2 - 1, ny = sp.y / Screen.height * 2 - 1;
			Vector3 dir = transform.rotation * new Vector3(nx * t * aspect, ny * t, 1f);
			return new Ray(transform.position, dir);
		}
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float emissionRate = 10f;
		public float gravityModifier;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public void SetInteger(string n, int v) => parameters[n] = v;
		public void SetBool(string n, bool v) => parameters[n] = v;
		public bool GetBool(string n) => parameters.TryGetValue(n, out object v) && (bool)v;
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float vol = 1f;
		public bool loop;
		public bool playOnAwake = true;
		float playStart = -1, playLength;
		/// <summary>Kept within 0..1.</summary>
		public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
		public AudioClip lastOneShot { get; private set; }
		public bool isPlaying => playStart >= 0 && (loop || Time.time - playStart < playLength);
		public void Play() { if (clip != null) { playStart = Time.time; playLength = clip.length; } }
		public void Stop() => playStart = -1;
		public void PlayOneShot(AudioClip c, float volumeScale = 1f) { lastOneShot = c; }
		/// <summary>Makes a temporary object that plays the clip and is removed after its length.</summary>
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1f)
		{
			if (c == null) return;
			var g = new GameObject("One shot audio");
			g.transform.position = position;
			AudioSource src = g.AddComponent<AudioSource>();
			src.clip = c;
			src.volume = volume;
			src.Play();
			Object.Destroy(g, c.length);
		}
	}

	public class AudioListener : Behaviour
	{
		static float vol = 1f;
		public static float volume { get => vol; set => vol = Mathf.Clamp01(value); }
		public static bool pause;
	}
}
