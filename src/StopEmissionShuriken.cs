/*
 * Applies the same timed stop to a ParticleSystem: after delayStopTime seconds the emission rate
 * drops to zero once. Reset restores the rate read at Start and restarts the timer.
 */
using UnityEngine;

public class StopEmissionShuriken : MonoBehaviour
{
    public ParticleSystem particles;

	public float delayStopTime = 1.0f;
    public float delayDestroyTime = 1.0f;

	private float timer;
    private float initialRate;
	private bool emissionStopped;
	
	#region Unity Methods
	void Start()
	{
        // Reset depends on this value to bring the rate back.
        initialRate = particles.emissionRate;
	}
	
    void Update()
    {
        if (emissionStopped)
        {
            // Skip slow up updating if destroyed already
            return;
        }

        if (timer < delayStopTime)
        {
            timer += Time.deltaTime;
        }
        else
        {
            if (!emissionStopped)
            {
                emissionStopped = true;
                // A zero rate stops new particles; particles already emitted finish their
                // lifetime.
                particles.emissionRate = 0;

            }
        }
    }
	#endregion
	
	#region Public Methods
    public void Reset()
	{
		emissionStopped = false;
		timer = 0;
        particles.emissionRate = initialRate;
	}
	#endregion
}
