using UnityEngine;

public class Fire : MonoBehaviour {

	public System.Collections.Generic.List<ParticleHelper> particles;

	// Update is called once per frame
	void Update () {

		// Set alpha
		foreach(ParticleHelper particle in particles){
			// The four flags are checked independently, so one particle can vary several
			// properties in the same frame.
			if(particle.varyAlpha)
				particle.IncreaseAlpha();

			// Set Emission
			if(particle.varyEmission)
				particle.IncreaseEmission();

			// Set Intensity
			if(particle.varyIntensity)
				particle.IncreaseIntensity();

			// Set Range
			if(particle.varyRange)
				particle.IncreaseRange();
		}
		
	}
}
