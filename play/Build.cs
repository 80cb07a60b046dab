/*
 * Static helpers that build scene objects. Obj makes a named object with an optional parent, local
 * position and components, and Box, Sphere and TextMesh build on it. UI makes an object with a
 * RectTransform, and Text, Panel, Button and Input build on that. Set fills a field by reflection
 * and returns the target, so calls chain.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Play
{
	/// <summary>
	/// Helpers that make scene objects the way the Unity editor holds them: named objects, children,
	/// components with inspector values, UI wiring. Art is a blank placeholder.
	/// </summary>
	public static class B
	{
		public static GameObject Obj(string name, Transform parent = null, Vector3? pos = null, params Type[] components)
		{
			var g = new GameObject(name);
			// Parenting with worldPositionStays false, before the position is set, makes pos local
			// to the parent.
			if (parent != null) g.transform.SetParent(parent, false);
			if (pos.HasValue) g.transform.localPosition = pos.Value;
			foreach (Type t in components) g.AddComponent(t);
			return g;
		}

		public static GameObject UI(string name, Transform parent)
		{
			// Passing RectTransform to the constructor gives the object a RectTransform from the
			// start instead of a plain Transform.
			var g = new GameObject(name, typeof(RectTransform));
			if (parent != null) g.transform.SetParent(parent, false);
			return g;
		}

		public static Text Text(string name, Transform parent, string text = "")
		{
			Text t = UI(name, parent).AddComponent<Text>();
			t.text = text;
			return t;
		}

		public static GameObject Panel(string name, Transform parent, bool active = true)
		{
			GameObject g = UI(name, parent);
			g.AddComponent<Image>();
			// The Image is added first and the panel is then deactivated when active is false, so
			// hidden panels still hold their components.
			g.SetActive(active);
			return g;
		}

		public static Button Button(string name, Transform parent, UnityAction onClick, string label = null)
		{
			GameObject g = UI(name, parent);
			g.AddComponent<Image>();
			Button b = g.AddComponent<Button>();
			if (onClick != null) b.onClick.AddListener(onClick);
			// The label is a child named name + "-Text", and its text defaults to the button's
			// name.
			Text(name + "-Text", g.transform, label ?? name);
			return b;
		}

		public static InputField Input(string name, Transform parent, string text = "")
		{
			GameObject g = UI(name, parent);
			g.AddComponent<Image>();
			InputField f = g.AddComponent<InputField>();
			f.textComponent = Text(name + "-Text", g.transform);
			f.text = text;
			return f;
		}

		public static GameObject Box(string name, Transform parent, Vector3 pos, Vector3 size, bool trigger = false)
		{
			GameObject g = Obj(name, parent, pos);
			BoxCollider c = g.AddComponent<BoxCollider>();
			c.size = size;
			c.isTrigger = trigger;
			return g;
		}

		public static GameObject Sphere(string name, Transform parent, Vector3 pos, float radius, bool trigger = false)
		{
			GameObject g = Obj(name, parent, pos);
			SphereCollider c = g.AddComponent<SphereCollider>();
			c.radius = radius;
			c.isTrigger = trigger;
			return g;
		}

		public static TextMesh TextMesh(string name, Transform parent, Vector3 pos, string text = "")
		{
			GameObject g = Obj(name, parent, pos);
			g.AddComponent<MeshRenderer>();
			TextMesh t = g.AddComponent<TextMesh>();
			t.text = text;
			return t;
		}

		/// <summary>
		/// The sample count is seconds times 44100, mono, cut to an int: 120 s gives 5,292,000
		/// samples.
		/// </summary>
		public static AudioClip Clip(string name, float seconds = 1f) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
		public static Texture2D Tex(string name) => new Texture2D(32, 32) { name = name };
		/// <summary>
		/// The sprite covers the whole 32x32 texture, with its pivot at the bottom-left corner.
		/// </summary>
		public static Sprite Sprite(string name) => UnityEngine.Sprite.Create(Tex(name), new Rect(0, 0, 32, 32), Vector2.zero);

		/// <summary>Sets a field the inspector would show, public or [SerializeField] private.</summary>
		public static T Set<T>(this T target, string field, object value) where T : class
		{
			// Each class from the runtime type down to object is searched with DeclaredOnly, so
			// private fields declared in base classes are found too. The field nearest the runtime
			// type wins.
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return target; }
			}
			// If no level declares the field, an exception is thrown instead of the value being
			// skipped.
			throw new ArgumentException(target.GetType().Name + " has no field " + field);
		}
	}
}
