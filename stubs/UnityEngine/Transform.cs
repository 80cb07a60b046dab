// Stand-in for Unity's Transform and RectTransform: a parent/child hierarchy of local position,
// rotation and scale, with the world-space conversions the game's scripts call. Not Unity's own code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTF;
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value.normalized; }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => parentTF == null ? localPos : parentTF.TransformPoint(localPos);
			set => localPos = parentTF == null ? value : parentTF.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentTF == null ? localRot : parentTF.rotation * localRot;
			set => localRot = (parentTF == null ? value : Quaternion.Inverse(parentTF.rotation) * value).normalized;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentTF == null ? localScl : Vector3.Scale(parentTF.lossyScale, localScl);

		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTF == null ? local : parentTF.TransformPoint(local);
		}
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = parentTF == null ? p : parentTF.InverseTransformPoint(p);
			return InverseScale(Quaternion.Inverse(localRot) * (inParent - localPos));
		}
		public Vector3 TransformVector(Vector3 v)
		{
			Vector3 local = localRot * Vector3.Scale(localScl, v);
			return parentTF == null ? local : parentTF.TransformVector(local);
		}
		public Vector3 InverseTransformVector(Vector3 v)
		{
			Vector3 inParent = parentTF == null ? v : parentTF.InverseTransformVector(v);
			return InverseScale(Quaternion.Inverse(localRot) * inParent);
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 TransformDirection(float x, float y, float z) => rotation * new Vector3(x, y, z);
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		Vector3 InverseScale(Vector3 v) => new Vector3(
			localScl.x != 0 ? v.x / localScl.x : 0, localScl.y != 0 ? v.y / localScl.y : 0, localScl.z != 0 ? v.z / localScl.z : 0);

		public void Translate(Vector3 t, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.World ? t : TransformDirection(t);
		}
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
		public void Translate(Vector3 t, Transform relativeTo) => position += relativeTo != null ? relativeTo.TransformDirection(t) : t;

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = localRot * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) rotation = rotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

		public Transform parent { get => parentTF; set => SetParent(value, true); }
		public Transform root { get { Transform t = this; while (t.parentTF != null) t = t.parentTF; return t; } }
		public int childCount => children.Count;
		public Transform GetChild(int i) => children[i];
		/// <summary>
		/// A root object reports 0 here, and SetSiblingIndex leaves it where it is; Unity reports
		/// and reorders a root's place among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() => parentTF == null ? 0 : parentTF.children.IndexOf(this);
		public void SetSiblingIndex(int i) { if (parentTF == null) return; parentTF.children.Remove(this); parentTF.children.Insert(Mathf.Clamp(i, 0, parentTF.children.Count), this); }

		public void SetParent(Transform newParent) => SetParent(newParent, true);
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentTF) return;
			Vector3 p = position; Quaternion r = rotation; Vector3 s = lossyScale;
			bool wasActive = gameObject.activeInHierarchy, wasInScene = gameObject.InScene;
			parentTF?.children.Remove(this);
			parentTF = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays)
			{
				position = p;
				rotation = r;
				Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3(ps.x != 0 ? s.x / ps.x : s.x, ps.y != 0 ? s.y / ps.y : s.y, ps.z != 0 ? s.z / ps.z : s.z);
			}
			if (gameObject.InScene && (gameObject.activeInHierarchy != wasActive || !wasInScene))
				Engine.ActiveChanged(gameObject, gameObject.activeInHierarchy);
		}
		internal void SetParentRaw(Transform p) { parentTF?.children.Remove(this); parentTF = p; p?.children.Add(this); }

		/// <summary>A direct child by name, or a path of names separated by '/'.</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part && !c.destroyed) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		/// <summary>
		/// The rect in this stub is always centred on the origin, as in Unity with the default
		/// pivot of (0.5, 0.5); no pivot or anchors are kept here, so a changed pivot cannot shift
		/// it.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
	}
}
