/*
 * At start, fires one Emit burst on each legacy emitter listed in legacyParticles.
 */
using UnityEngine;

public class AutoEmitLegacy : MonoBehaviour
{
    public ParticleEmitter[] legacyParticles;

	#region Unity Methods
	void Start()
	{
	    for (int i = 0; i < legacyParticles.Length; i++)
	    {
	        legacyParticles[i].Emit();
	    }
	}
	#endregion
}
