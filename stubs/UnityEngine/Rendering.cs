// Stand-in for Unity's rendering and audio components (not Unity's own code): they hold state only
// (enabled, material colour and texture, text, clip, volume, playing); nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 32, height = 32;
	}
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture != null ? texture.name : "" };
	}
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}
	public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Shader shader;
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
			shader = source.shader;
			foreach (var p in source.props) props[p.Key] = p.Value;
		}
		public void SetColor(string n, Color c) { if (n == "_Color") color = c; else props[n] = c; }
		public Color GetColor(string n) => n == "_Color" ? color : props.TryGetValue(n, out object v) ? (Color)v : Color.black;
		public void SetFloat(string n, float f) => props[n] = f;
		public float GetFloat(string n) => props.TryGetValue(n, out object v) ? (float)v : 0f;
		public void SetTexture(string n, Texture t) { if (n == "_MainTex") mainTexture = t; else props[n] = t; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		internal Material[] mats = { new Material((Shader)null) { name = "Default-Material" } };
		public Material material { get => mats[0]; set => mats[0] = value; }
		public Material sharedMaterial { get => mats[0]; set => mats[0] = value; }
		public Material[] materials { get => mats; set => mats = value; }
		public Material[] sharedMaterials { get => mats; set => mats = value; }
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public int sortingOrder;
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { public float widthMultiplier = 1f; public float time = 5f; public void Clear() { } }
	public class LineRenderer : Renderer
	{
		public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public bool useWorldSpace = true;
		Vector3[] points = new Vector3[2];
		public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
		public void SetPosition(int i, Vector3 p) => points[i] = p;
		public Vector3 GetPosition(int i) => points[i];
	}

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

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;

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
		public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Ray ScreenPointToRay(Vector3 sp)
		{
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float nx = sp.x / Screen.width * 2 - 1, ny = sp.y / Screen.height * 2 - 1;
			Vector3 dir = transform.rotation * new Vector3(nx * t * aspect, ny * t, 1f);
			return new Ray(transform.position, dir);
		}
		public Ray ViewportPointToRay(Vector3 vp) => ScreenPointToRay(new Vector3(vp.x * Screen.width, vp.y * Screen.height, vp.z));
		public Vector3 ScreenToWorldPoint(Vector3 sp) => ScreenPointToRay(sp).GetPoint(sp.z);
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float startSize = 1f, startSpeed = 5f, startLifetime = 5f;
		public float emissionRate = 10f;
		public float gravityModifier;
		public bool loop = true;
		public bool isPlaying { get; private set; } = true;
		public int particleCount { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Clear() => particleCount = 0;
		public void Emit(int count) => particleCount += count;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed = 1f;
		public void SetInteger(string n, int v) => parameters[n] = v;
		public int GetInteger(string n) => parameters.TryGetValue(n, out object v) ? (int)v : 0;
		public void SetBool(string n, bool v) => parameters[n] = v;
		public bool GetBool(string n) => parameters.TryGetValue(n, out object v) && (bool)v;
		public void SetFloat(string n, float v) => parameters[n] = v;
		public float GetFloat(string n) => parameters.TryGetValue(n, out object v) ? (float)v : 0f;
		public void SetTrigger(string n) => parameters[n] = true;
		public void Play(string state) => parameters["state"] = state;
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public int channels { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		float vol = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float spatialBlend;
		float playStart = -1, playLength;
		/// <summary>Kept within 0..1.</summary>
		public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
		public AudioClip lastOneShot { get; private set; }
		public bool isPlaying => playStart >= 0 && (loop || Time.time - playStart < playLength);
		public void Play() { if (clip != null) { playStart = Time.time; playLength = clip.length; } }
		public void Stop() => playStart = -1;
		public void Pause() => playStart = -1;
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
