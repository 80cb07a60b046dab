// Stand-in for Unity's physics (not Unity's own code, no contact solver): Rigidbody integrates gravity,
// forces and torques each fixed step; Raycast and OverlapSphere test box, sphere and capsule colliders;
// trigger overlaps send OnTriggerEnter/Stay/Exit to both sides and to the Rigidbody's object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag = 0f;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic = false;
		public float maxAngularVelocity = 7f;
		Vector3 vel, angVel, force, torque, comLocal;
		bool comSet;

		public Vector3 velocity { get => vel; set => vel = value; }
		public Vector3 angularVelocity { get => angVel; set => angVel = value; }
		/// <summary>
		/// Unless it is set, the centre of mass in this stub is the object's own origin; Unity
		/// instead derives it from the attached colliders.
		/// </summary>
		public Vector3 centerOfMass { get => comSet ? comLocal : Vector3.zero; set { comLocal = value; comSet = true; } }
		public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

		Vector3 LinearDelta(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return f / mass * Time.fixedDeltaTime;
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}
		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force) { if (!isKinematic) force += LinearDelta(f, mode); }
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
		public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(f), mode);
		public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeForce(new Vector3(x, y, z), mode);
		/// <summary>The inertia is taken as the mass about every axis.</summary>
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) { if (!isKinematic) torque += LinearDelta(t, mode); }
		public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
		public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(t), mode);
		public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeTorque(new Vector3(x, y, z), mode);
		public void AddForceAtPosition(Vector3 f, Vector3 pos, ForceMode mode = ForceMode.Force)
		{
			AddForce(f, mode);
			AddTorque(Vector3.Cross(pos - worldCenterOfMass, f), mode);
		}
		/// <summary>Falls off linearly to zero at the radius; the centre is lowered by upwardsModifier.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 c = worldCenterOfMass;
			Vector3 d = c - explosionPosition;
			float dist = d.magnitude;
			if (explosionRadius > 0 && dist > explosionRadius) return;
			float k = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
			Vector3 dir = (c - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
			if (dir == Vector3.zero) dir = Vector3.up;
			AddForce(dir * explosionForce * k, mode);
		}

		internal void Step(float dt)
		{
			if (isKinematic) { force = torque = Vector3.zero; return; }
			if (useGravity) vel += Physics.gravity * dt;
			vel += force;
			angVel += torque;
			force = torque = Vector3.zero;
			vel *= 1f / (1f + drag * dt);
			angVel *= 1f / (1f + angularDrag * dt);
			if (angVel.magnitude > maxAngularVelocity) angVel = angVel.normalized * maxAngularVelocity;
			transform.position += vel * dt;
			float w = angVel.magnitude;
			if (w > 1e-6f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angVel / w) * transform.rotation;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get; internal set; }
		/// <summary>
		/// In this stub, this gives the collider's own transform even when the Rigidbody sits on a
		/// parent object; Unity's RaycastHit.transform gives the Rigidbody's transform in that
		/// case.
		/// </summary>
		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public Transform transform => collider?.transform;
		public GameObject gameObject => collider?.gameObject;
		public Rigidbody rigidbody => collider?.attachedRigidbody;
	}


	public abstract class Collider : Component
	{
		internal bool enabledFlag = true;
		public bool enabled { get => enabledFlag; set => enabledFlag = value; }
		public bool isTrigger;
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		internal bool Live => !destroyed && enabledFlag && gameObject.activeInHierarchy && gameObject.InScene;

		/// <summary>The shape as a segment with a radius, or a box; used by the queries.</summary>
		internal abstract bool Raycast(Ray ray, float maxDistance, out RaycastHit hit);
		/// <summary>The point of this shape closest to p.</summary>
		internal abstract Vector3 ClosestPointOnShape(Vector3 p);
		/// <summary>
		/// In this stub, the bounds are a zero-size box at the shape point closest to the object's
		/// origin; Unity's Collider.bounds is the world-space box enclosing the whole shape.
		/// </summary>
		public Bounds bounds { get { Vector3 c = ClosestPointOnShape(transform.position); return new Bounds(c, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 d = transform.InverseTransformVector(ray.direction);
			Vector3 h = size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1; float sign = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < -h[i] || o[i] > h[i]) return false; continue; }
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				float s = -1;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmax < 0 || axis < 0) return false;
			if (tmin < 0) return false;
			Vector3 local = o + d * tmin + center;
			Vector3 world = transform.TransformPoint(local);
			float dist = Vector3.Distance(ray.origin, world);
			if (dist > maxDistance) return false;
			Vector3 n = Vector3.zero; n[axis] = sign;
			hit = new RaycastHit { point = world, distance = dist, normal = transform.TransformDirection(n).normalized, collider = this };
			return true;
		}

		internal override Vector3 ClosestPointOnShape(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p) - center;
			Vector3 h = size * 0.5f;
			l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
			return transform.TransformPoint(l + center);
		}

		internal Vector3[] Axes => new[] { transform.right, transform.up, transform.forward };
		internal Vector3 HalfExtents { get { Vector3 s = transform.lossyScale; return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f; } }
		internal Vector3 WorldCenter => transform.TransformPoint(center);
	}

	/// <summary>A sphere is a capsule of zero length.</summary>
	public abstract class RoundCollider : Collider
	{
		internal abstract void Segment(out Vector3 a, out Vector3 b, out float r);

		internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			Segment(out Vector3 a, out Vector3 b, out float r);
			// march along the ray against the distance to the segment (sphere tracing)
			float t = 0;
			for (int i = 0; i < 200 && t <= maxDistance; i++)
			{
				Vector3 p = ray.GetPoint(t);
				Vector3 c = Physics.ClosestOnSegment(a, b, p);
				float d = Vector3.Distance(p, c) - r;
				if (d < 1e-4f)
				{
					if (i == 0 && d < -1e-4f) return false;
					hit = new RaycastHit { point = p, distance = t, normal = (p - c).normalized, collider = this };
					return true;
				}
				t += d;
			}
			return false;
		}

		internal override Vector3 ClosestPointOnShape(Vector3 p)
		{
			Segment(out Vector3 a, out Vector3 b, out float r);
			Vector3 c = Physics.ClosestOnSegment(a, b, p);
			Vector3 d = p - c;
			return d.magnitude <= r ? p : c + d.normalized * r;
		}
	}

	public class SphereCollider : RoundCollider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override void Segment(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale;
			a = b = transform.TransformPoint(center);
			r = radius * Mathf.Max(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
		}
	}

	public class CapsuleCollider : RoundCollider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		internal override void Segment(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale;
			Vector3 axis = direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward;
			float axisScale = Math.Abs(s[direction]);
			float other = direction == 1 ? Math.Max(Math.Abs(s.x), Math.Abs(s.z)) : direction == 0 ? Math.Max(Math.Abs(s.y), Math.Abs(s.z)) : Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			r = radius * other;
			float half = Math.Max(0, height * axisScale / 2 - r);
			Vector3 c = transform.TransformPoint(center);
			Vector3 dir = transform.TransformDirection(axis);
			a = c - dir * half;
			b = c + dir * half;
		}
	}

	public struct WheelFrictionCurve
	{
		public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
	}
	public struct JointSpring { public float spring, damper, targetPosition; }

	/// <summary>Holds the wheel's settings; the game's own wheel script does the suspension work.</summary>
	public class WheelCollider : Collider
	{
		public float radius = 0.5f;
		public float suspensionDistance = 0.3f;
		public float mass = 20f;
		public float motorTorque, brakeTorque, steerAngle;
		public Vector3 center;
		public JointSpring suspensionSpring;
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f, extremumSlip = 0.4f, extremumValue = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1f, extremumSlip = 0.2f, extremumValue = 1f, asymptoteSlip = 0.5f, asymptoteValue = 0.75f };
		/// <summary>
		/// In this stub, a wheel never reports a ray hit, and its torque, suspension and friction
		/// settings move nothing; Unity's WheelCollider casts for the ground and applies all of
		/// these.
		/// </summary>
		internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit) { hit = default; return false; }
		internal override Vector3 ClosestPointOnShape(Vector3 p) => transform.position;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~4;
		public const int AllLayers = ~0;
		public static bool queriesHitTriggers = true;
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static readonly HashSet<(Collider trigger, Collider other)> touching = new HashSet<(Collider, Collider)>();

		static Physics() { Engine.OnReset += () => { ignored.Clear(); touching.Clear(); gravity = new Vector3(0, -9.81f, 0); }; }

		internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float l = ab.sqrMagnitude;
			if (l < 1e-12f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
		}

		static IEnumerable<Collider> LiveColliders() =>
			Engine.SceneComponents(typeof(Collider), false).Cast<Collider>().Where(c => c.enabledFlag);

		static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction q) =>
			((1 << c.gameObject.layer) & layerMask) != 0 &&
			(!c.isTrigger || (q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers)));

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			hitInfo = default;
			bool found = false;
			foreach (Collider c in LiveColliders())
			{
				if (!Accepts(c, layerMask, q)) continue;
				if (c.Raycast(ray, maxDistance, out RaycastHit h) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
			}
			return found;
		}
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out _, maxDistance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
			Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q);
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders())
				if (Accepts(c, layerMask, q) && c.Raycast(ray, maxDistance, out RaycastHit h)) hits.Add(h);
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
			LiveColliders().Where(c => !(c is WheelCollider) && Accepts(c, layerMask, q) && (c.ClosestPointOnShape(position) - position).sqrMagnitude <= radius * radius).ToArray();

		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
		{
			if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
			else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
		}

		internal static bool Overlaps(Collider a, Collider b)
		{
			if (a is WheelCollider || b is WheelCollider) return false;
			if (a is BoxCollider ba && b is BoxCollider bb) return BoxesOverlap(ba, bb);
			if (a is BoxCollider) { Collider t = a; a = b; b = t; }
			var ra = (RoundCollider)a;
			ra.Segment(out Vector3 p, out Vector3 q, out float r);
			// sample the segment against the other shape
			for (int i = 0; i <= 8; i++)
			{
				Vector3 s = Vector3.Lerp(p, q, i / 8f);
				if ((b.ClosestPointOnShape(s) - s).sqrMagnitude <= r * r) return true;
				if (p == q) break;
			}
			return false;
		}

		static bool BoxesOverlap(BoxCollider a, BoxCollider b)
		{
			Vector3[] aa = a.Axes, ab = b.Axes;
			Vector3 ha = a.HalfExtents, hb = b.HalfExtents, d = b.WorldCenter - a.WorldCenter;
			var axes = new List<Vector3>(aa.Concat(ab));
			foreach (Vector3 x in aa) foreach (Vector3 y in ab) { Vector3 c = Vector3.Cross(x, y); if (c.sqrMagnitude > 1e-8f) axes.Add(c.normalized); }
			foreach (Vector3 ax in axes)
			{
				float ra = 0, rb = 0;
				for (int i = 0; i < 3; i++) { ra += ha[i] * Math.Abs(Vector3.Dot(aa[i], ax)); rb += hb[i] * Math.Abs(Vector3.Dot(ab[i], ax)); }
				if (Math.Abs(Vector3.Dot(d, ax)) > ra + rb) return false;
			}
			return true;
		}

		/// <summary>One fixed step: integrate the bodies, then send the trigger messages.</summary>
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody rb in Engine.SceneComponents(typeof(Rigidbody), false).Cast<Rigidbody>().ToArray())
				if (!rb.destroyed) rb.Step(dt);

			// Only trigger pairs are tested in this stub, so overlapping solid colliders are never
			// pushed apart and no OnCollision messages are sent, unlike Unity.
			Collider[] cols = LiveColliders().Where(c => !(c is WheelCollider)).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			foreach (Collider t in cols)
			{
				if (!t.isTrigger) continue;
				Rigidbody tr = t.attachedRigidbody;
				foreach (Collider o in cols)
				{
					if (o == t || (o.isTrigger && now.Contains((o, t)))) continue;
					Rigidbody or = o.attachedRigidbody;
					if (tr == null && or == null) continue;
					if (tr != null && tr == or) continue;
					if (ignored.Contains((t, o))) continue;
					if (Overlaps(t, o)) now.Add((t, o));
				}
			}
			foreach (var pair in now.ToArray())
			{
				if (touching.Contains(pair)) Send(pair.Item1, pair.Item2, "OnTriggerStay");
				else Send(pair.Item1, pair.Item2, "OnTriggerEnter");
			}
			foreach (var pair in touching.ToArray())
				if (!now.Contains(pair) && pair.Item1.Live && pair.Item2.Live) Send(pair.Item1, pair.Item2, "OnTriggerExit");
			touching.Clear();
			foreach (var pair in now) if (pair.Item1.Live && pair.Item2.Live) touching.Add(pair);
		}

		static void Send(Collider a, Collider b, string message)
		{
			if (!a.Live || !b.Live) return;
			var targets = new List<(GameObject, Collider)> { (a.gameObject, b), (b.gameObject, a) };
			Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
			if (ra != null && ra.gameObject != a.gameObject) targets.Add((ra.gameObject, b));
			if (rb != null && rb.gameObject != b.gameObject) targets.Add((rb.gameObject, a));
			foreach (var (g, other) in targets)
			{
				if (Object.IsNull(g) || Object.IsNull(other)) continue;
				foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
					if (!mb.destroyed && mb.awoken) Messages.Call(mb, message, other, true);
			}
		}
	}
}
