// Stand-in for Unity's Instantiate (not Unity's own code): copies a GameObject tree with its
// components' serialized fields (public or [SerializeField], not [NonSerialized]), pointing references
// inside the copied tree at the copies, then wakes the copies' scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly stubs = typeof(Object).Assembly;
		static readonly HashSet<string> bookkeeping = new HashSet<string> { "objName", "destroyed", "instanceId", "go", "awoken", "started", "coroutines", "children", "parentTF", "components", "isAsset", "tf" };
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		public static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null)
			{
				Object copy = (Object)CopyPlain(original, new Dictionary<object, object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>();
			GameObject root = CreateTree(srcRoot, null, map);
			root.name = srcRoot.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
			if (parent != null) root.transform.SetParent(parent, false);
			if (pos.HasValue) root.transform.position = pos.Value;
			if (rot.HasValue) root.transform.rotation = rot.Value;
			if (root.InScene && root.activeInHierarchy) Engine.ActiveChanged(root, true);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CreateTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject g = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			map[src] = g;
			map[src.transform] = g.transform;
			g.tag = src.tag;
			g.layer = src.layer;
			g.activeSelfFlag = src.activeSelfFlag;
			if (parent != null) { g.transform.SetParentRaw(parent); }
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			if (src.transform is RectTransform rs) ((RectTransform)g.transform).sizeDelta = rs.sizeDelta;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = g;
				g.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children.ToArray())
				if (!child.destroyed) CreateTree(child.gameObject, g.transform, map);
			return g;
		}

		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] f)) return f;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo fi in t.GetFields(Flags))
				{
					if (fi.IsStatic || fi.IsLiteral || bookkeeping.Contains(fi.Name) || typeof(Delegate).IsAssignableFrom(fi.FieldType)) continue;
					if (t.Assembly == stubs) { list.Add(fi); continue; }
					bool serialized = (fi.IsPublic || fi.IsDefined(typeof(SerializeField))) && !fi.IsNotSerialized && !fi.IsInitOnly;
					if (serialized) list.Add(fi);
				}
			return fieldCache[type] = list.ToArray();
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo fi in Fields(src.GetType()))
				fi.SetValue(dst, CopyValue(fi.GetValue(src), fi.FieldType, src.GetType().Assembly == stubs, map));
		}

		static object CopyValue(object v, Type declared, bool ownedByStub, Dictionary<object, object> map)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (v is Object o)
			{
				if (map.TryGetValue(o, out object mapped)) return mapped;
				if (ownedByStub && o is Material m) return new Material(m);
				return o;
			}
			// Any struct is returned whole, even one not marked [Serializable], and Object
			// references inside it still point at the originals; Unity copies only serializable
			// structs and remaps references held inside them.
			if (t.IsValueType) return v;
			if (v is Array arr)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), t.GetElementType(), ownedByStub, map), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) copy.Add(CopyValue(e, t.GetGenericArguments()[0], ownedByStub, map));
				return copy;
			}
			if (IsEvent(t)) return Activator.CreateInstance(t, true);
			if (ownedByStub || t.IsDefined(typeof(SerializableAttribute), false)) return CopyPlain(v, map);
			// A public field whose class Unity does not serialize is set to null here, where Unity
			// leaves the copy's field as its constructor made it.
			return null;
		}

		/// <summary>
		/// As the editor holds a component: serialized arrays, lists, strings and [Serializable] classes
		/// of the game's scripts are never null.
		/// </summary>
		internal static void InitSerialized(Component c)
		{
			if (c.GetType().Assembly == stubs) return;
			foreach (FieldInfo fi in Fields(c.GetType()))
			{
				if (fi.GetValue(c) != null || fi.DeclaringType.Assembly == stubs) continue;
				Type t = fi.FieldType;
				if (t == typeof(string)) fi.SetValue(c, "");
				else if (t.IsArray) fi.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) fi.SetValue(c, Activator.CreateInstance(t));
				else if (!t.IsAbstract && !t.IsInterface && !typeof(Object).IsAssignableFrom(t) && (IsEvent(t) || t.IsDefined(typeof(SerializableAttribute), false)) && t.GetConstructor(Type.EmptyTypes) != null)
					fi.SetValue(c, Activator.CreateInstance(t));
			}
		}

		/// <summary>Listeners added at run time are not copied, as in Unity.</summary>
		static bool IsEvent(Type t)
		{
			for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.Events") return true;
			return false;
		}

		static object CopyPlain(object v, Dictionary<object, object> map)
		{
			if (map.TryGetValue(v, out object done)) return done;
			object copy = Activator.CreateInstance(v.GetType(), true);
			map[v] = copy;
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
