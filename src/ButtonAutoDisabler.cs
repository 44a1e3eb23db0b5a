/*
 * Toggles this object's collider: on at every enable, off on request, and through DisableTime off
 * for enableTime seconds (2 by default) before it turns back on.
 */
using UnityEngine;
using System.Collections;

public class ButtonAutoDisabler : MonoBehaviour
{
    public float enableTime = 2.0f;
	
	#region Unity Methods
	void OnEnable()
	{
		collider.enabled = true;
	}
	#endregion
	
	#region Public Methods
	public void AutoDisableCollider()
	{
		collider.enabled = false;
	}
	
    public void DisableTime()
    {
        collider.enabled = false;
        StartCoroutine(CoEnableTime());
    }

    IEnumerator CoEnableTime()
    {
        yield return new WaitForSeconds(enableTime);
        collider.enabled = true;
    }

    public void ForceEnableCollider()
    {
        collider.enabled = true;
    }
	#endregion
}
