using UnityEngine;

/// <summary>
/// A flickering part of a Fire: each Increase* moves its value (the particles' alpha and emission,
/// the light's intensity and range) at its speed toward a bound and turns back there.
/// </summary>
public class ParticleHelper : MonoBehaviour
{
	public bool varyAlpha;
	public bool varyEmission;
	public bool varyIntensity;
	public bool varyRange;

	public float minAlpha = 0.3f, maxAlpha = 0.6f, alphaSpeed = 0.5f;
	public float minEmission = 10f, maxEmission = 30f, emissionSpeed = 40f;
	public float minIntensity = 0.8f, maxIntensity = 1.6f, intensitySpeed = 3f;
	public float minRange = 8f, maxRange = 12f, rangeSpeed = 8f;

	float alphaDir = 1, emissionDir = 1, intensityDir = 1, rangeDir = 1;
	ParticleSystem ps;
	Light lt;

	void Awake()
	{
		ps = GetComponent<ParticleSystem>();
		lt = GetComponent<Light>();
	}

	public void IncreaseAlpha()
	{
		Color c = ps.startColor;
		c.a = Step(c.a, minAlpha, maxAlpha, alphaSpeed, ref alphaDir);
		ps.startColor = c;
	}

	public void IncreaseEmission()
	{
		ps.emissionRate = Step(ps.emissionRate, minEmission, maxEmission, emissionSpeed, ref emissionDir);
	}

	public void IncreaseIntensity()
	{
		lt.intensity = Step(lt.intensity, minIntensity, maxIntensity, intensitySpeed, ref intensityDir);
	}

	public void IncreaseRange()
	{
		lt.range = Step(lt.range, minRange, maxRange, rangeSpeed, ref rangeDir);
	}

	static float Step(float value, float min, float max, float speed, ref float dir)
	{
		value += dir * speed * Time.deltaTime;
		if (value >= max) { dir = -1; return max; }
		if (value <= min) { dir = 1; return min; }
		return value;
	}
}
