using UnityEngine;

public class ParticleHelper : MonoBehaviour
{
	public bool varyAlpha;
	public bool varyEmission;
	public bool varyIntensity;
	public bool varyRange;

	public void IncreaseAlpha()
	{
	}

	public void IncreaseEmission()
	{
	}

	public void IncreaseIntensity()
	{
	}

	public void IncreaseRange()
	{
	}
}
