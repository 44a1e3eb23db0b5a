/*
 * Once enabled, checks the attached ParticleSystem every half second. When it and its children
 * have no live particles, it deactivates the object if OnlyDeactivate is set and otherwise
 * destroys it.
 */
using UnityEngine;
using System.Collections;

// Destroys the game object after particle system finishes
[RequireComponent(typeof(ParticleSystem))]
public class AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;
	
	#region Unity Methods
	void OnEnable()
	{
	    StartCoroutine("CheckIfAlive");
	}
	#endregion
	
	#region Private Methods
	IEnumerator CheckIfAlive()
	{
		while (true)
		{
	        yield return new WaitForSeconds(0.5f);
	        if (!GetComponent<ParticleSystem>().IsAlive(true))
	        {
				if (OnlyDeactivate)
				{
	            	gameObject.SetActive(false);
				}
				else
				{
					Destroy(gameObject);
				}
	            break;
	        }
	    }
	}
	#endregion
}
