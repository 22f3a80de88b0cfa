using UnityEngine;

/* PooledParticleSystemHelper.cs
 * for use on pooled particle systems, controls the particle emission lifecycle rather than the object lifecycle
 * this script exists because otherwise:
 * 	particle emission switches off after 5 seconds or when all particles fade out
 *  uniq AlwaysOn property doesn't seem to work
 *  if we keep the object alive so particle emission never disables, we've also gotten them to still emit into their previous position (looks weird)
 */
[RequireComponent(typeof(ParticleSystem))]
public class PooledParticleSystemHelper : MonoBehaviour
{
	private void OnEnable()
	{
		// always think particle systems need this renderer REALLY badly, even in Unity 4.2.0b2
		GetComponent<ParticleSystem>().GetComponent<Renderer>().enabled = true;
		
		GetComponent<ParticleSystem>().time = 0;
		GetComponent<ParticleSystem>().Clear(/* clear children */ true);
		GetComponent<ParticleSystem>().Play(/* with children */ true);
		
		GetComponent<ParticleSystem>().SetEmissionEnabled(true);
	}
	
	private void OnDisable()
	{
		GetComponent<ParticleSystem>().Stop();
		GetComponent<ParticleSystem>().time = 0;
		GetComponent<ParticleSystem>().Clear(/* clear children */ true);
		
		// always make sure this is off on disable
		GetComponent<ParticleSystem>().GetComponent<Renderer>().enabled = false;
	}
}
