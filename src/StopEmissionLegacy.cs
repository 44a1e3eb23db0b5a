/*
 * Lets the legacy emitter run for delayStopTime seconds after start or Reset, then turns emission
 * off once; Reset restarts the timer and re-enables emission.
 */
using UnityEngine;

public class StopEmissionLegacy : MonoBehaviour
{
    public ParticleEmitter particles;
	
	public float delayStopTime = 1.0f;
    public float delayDestroyTime = 1.0f;

	private float timer;
	private bool emissionStopped;

	#region Unity Methods
	void Update()
	{
		if (emissionStopped)
		{
			// Skip slow up updating if destroyed already
			return;
		}

		// The check comes before the add, so emission stops on the frame after timer reaches
		// delayStopTime.
		if (timer < delayStopTime)
		{
			timer += Time.deltaTime;
		}
		else
		{
			if (!emissionStopped)
			{
				emissionStopped = true;
			    particles.emit = false;
			}
		}
	}
	#endregion
	
	#region Public Methods

    public void Reset()
    {
        timer = 0;
        emissionStopped = false;
        particles.emit = true;
    }
	#endregion
}
