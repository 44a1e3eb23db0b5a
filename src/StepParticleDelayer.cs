/*
 * Holds this object's legacy emitter at zero emission for 0.3 s, then applies the given min and
 * max emission; Start runs this with the emitter's initial values.
 */
using UnityEngine;
using System.Collections;

public class StepParticleDelayer : MonoBehaviour
{
    private ParticleEmitter emitter;
    private float min;
    private float max;

	#region Unity Methods
	void Start()
	{
		emitter = GetComponent<ParticleEmitter>();
		min = emitter.minEmission;
		max = emitter.maxEmission;
		
		StartCoroutine(CoDelayEmitter(min, max));
	}
	#endregion
	
	#region Public Methods
    public void DelayEmitter(float emin, float emax)
    {
        // Overlapping calls each restore their own values, so the last wait to end wins.
        StartCoroutine(CoDelayEmitter(emin, emax));
    }

    IEnumerator CoDelayEmitter(float emin, float emax)
    {
        emitter.minEmission = 0;
        emitter.maxEmission = 0;
        yield return new WaitForSeconds(0.3f);
        emitter.minEmission = emin;
        emitter.maxEmission = emax;
    }
	#endregion
}
