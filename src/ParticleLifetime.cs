using UnityEngine;
using System.Collections;

/// <summary>
/// A pooled effect that turns itself off after lifetime seconds and can be replayed through
/// ResetAndPlay.
/// </summary>
public class ParticleLifetime : MonoBehaviour
{
    public float lifetime = 2.0f;
    public ParticleSystem[] shurikenParticles;
    public ParticleEmitter[] legacyParticles;
    public StopEmissionShuriken emissionShuriken;
    public StopEmissionLegacy emissionLegacy;
    public GameObject legacyFixGO;
    public bool dontEmitLegacy;

	private float startTime;
	
	// Cache mine and assign manually for optimization because it says it's expensive 
	private Transform myTransform;
	private GameObject myGO;
	private bool init;

	#region Unity Methods
	void Start()
	{
		Initialize();
	}
	
	// Only called once upon start or force reset
	void Initialize()
	{
		startTime = Time.time;
		myTransform = transform;
		myGO = gameObject;
		
		init = true;
		
		// This coroutine deactivates the object, and deactivation stops every coroutine on it. A
		// reactivated effect only times out again if ResetAndPlay is used.
		StartCoroutine(CoDeactivate());
	}
	
	// Only start this coroutine once after it has been reactivated, not every time it is enabled!!
	IEnumerator CoDeactivate()
	{
        yield return new WaitForSeconds(lifetime);
		myGO.SetActive(false);
	}
	#endregion
	
	#region Public Methods
	public bool IsDead()
	{
	    return Time.time - startTime > lifetime;
	}

	public void ResetAndPlay(Vector3 pos, Quaternion rot, Transform parnt)
	{
		// Force Initialize if not done yet
		if (!init)
		{
			// Makes sure myGO and myTransform are set when ResetAndPlay comes before Start.
			Initialize();
		}
		
		myGO.SetActive(true);
		// A replay drops the earlier play's timer; a new one starts below.
		StopAllCoroutines();
		
		// Resets the clock that IsDead compares against lifetime.
		startTime = Time.time;
		
		if(emissionShuriken != null)
		{
			emissionShuriken.Reset();
		}
		
		if(shurikenParticles.Length > 0)
		{
			for (int i = 0; i < shurikenParticles.Length; i++)
			{
				if (shurikenParticles[i] != null)
				{
					// Stop before Play restarts an effect that is already running, rather than
					// letting Play continue it.
					shurikenParticles[i].Stop();
	        		shurikenParticles[i].Play();
				}
			}
		}
		
		if(emissionLegacy != null)
		{
			emissionLegacy.Reset();
		}

        if (legacyParticles.Length > 0)
        {
            if (legacyFixGO != null)
            {
                // The legacy effect is cleared and re-emitted only after the fix object has been
                // toggled over two frames.
                StartCoroutine(CoFixPositionLegacy());
            }
            else
            {
                for (int i = 0; i < legacyParticles.Length; i++)
                {
                    legacyParticles[i].ClearParticles();

                    if (!dontEmitLegacy)
                        legacyParticles[i].Emit();
                }
            }
        }

        myTransform.position = pos;
        myTransform.rotation = rot;
        // Parenting comes after the world position and rotation are set, so the child keeps that
        // world pose.
        myTransform.parent = parnt;

        // Starts a new timeout.
        StartCoroutine(CoDeactivate());
    }

    /// <summary>
    /// Turns legacyFixGO off for one frame and back on, then clears and re-emits each legacy
    /// emitter.
    /// </summary>
    IEnumerator CoFixPositionLegacy()
    {
        yield return null;
        legacyFixGO.SetActive(false);
        yield return null;
        legacyFixGO.SetActive(true);

        for (int i = 0; i < legacyParticles.Length; i++)
        {
            legacyParticles[i].ClearParticles();

            if (!dontEmitLegacy)
                legacyParticles[i].Emit();
        }
    }
	#endregion
}
