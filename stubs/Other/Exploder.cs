// Stand-in for the Exploder asset (Exploder.ExploderObject, Exploder.Utils.ExploderSingleton). A plain
// stand-in, not the maker's code: nothing is cut into pieces; exploding hides the object and throws a few
// small fragment objects out from where it was, at speeds scaled by Force.
using UnityEngine;

namespace Exploder
{
	public class ExploderObject : MonoBehaviour
	{
		/// <summary>How hard the fragments fly out (their speed in m/s).</summary>
		public float Force = 30f;
		const int FragmentCount = 5;
		const float FragmentLife = 5f;

		void Awake()
		{
			if (Utils.ExploderSingleton.instance == null) Utils.ExploderSingleton.instance = this;
		}

		public void ExplodeObject(GameObject obj)
		{
			if (obj == null) return;
			Vector3 center = obj.transform.position;
			Vector3 size = obj.transform.lossyScale;
			Rigidbody body = obj.GetComponent<Rigidbody>();
			Vector3 baseVelocity = body != null ? body.velocity : Vector3.zero;
			obj.SetActive(false);
			for (int i = 0; i < FragmentCount; i++)
			{
				Vector3 dir = Direction(i, FragmentCount);
				var frag = new GameObject("Fragment");
				frag.transform.position = center + Vector3.Scale(dir, size) * 0.5f;
				frag.transform.rotation = obj.transform.rotation;
				frag.transform.localScale = size * 0.3f;
				Rigidbody rb = frag.AddComponent<Rigidbody>();
				rb.velocity = baseVelocity + dir * Force;
				Destroy(frag, FragmentLife);
			}
		}

		/// <summary>Spreads the fragments evenly round the upper half of a sphere (a golden-angle spiral).</summary>
		static Vector3 Direction(int i, int count)
		{
			float y = 1f - (i + 0.5f) / count;
			float r = Mathf.Sqrt(1f - y * y);
			float angle = i * 2.3999632f;
			return new Vector3(Mathf.Cos(angle) * r, y, Mathf.Sin(angle) * r).normalized;
		}
	}
}

namespace Exploder.Utils
{
	public static class ExploderSingleton
	{
		internal static ExploderObject instance;

		/// <summary>The scene's exploder; made on a new object "Exploder" when the scene has none.</summary>
		public static ExploderObject ExploderInstance
		{
			get
			{
				if (instance == null) instance = new GameObject("Exploder").AddComponent<ExploderObject>();
				return instance;
			}
		}
	}
}
