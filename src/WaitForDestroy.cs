using UnityEngine;

/// <summary>
/// Removes its object lifeTime seconds after it starts.
/// </summary>
public class WaitForDestroy : MonoBehaviour
{
	public float lifeTime = 1f;

	void Start()
	{
		Destroy(gameObject, lifeTime);
	}
}
