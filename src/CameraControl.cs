/*
 * Switches the camera between riding as a child of the player's transform and trailing it through
 * its SmoothFollow component. UnparentAndFollow detaches the camera and enables following; a
 * coroutine then reparents it after 1.0 s and disables following 0.5 s later.
 * StopFollowAndForceParent does both steps at once.
 */
using UnityEngine;
using System.Collections;

public class CameraControl : MonoBehaviour
{
    public static CameraControl Instance;
    private SmoothFollow camFollow;
    private Transform myTransform;
    private Transform playerTransform;
    #region Unity Methods

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        camFollow = gameObject.GetComponent<SmoothFollow>();
		myTransform = transform;
		playerTransform = PlayerControl.Instance.transform;
    }
    #endregion

    #region Public Methods
    public void UnparentAndFollow()
    {
        myTransform.parent = null;
		camFollow.enabled = true;
		
		// Drops any pending reparent so that a repeated call restarts the full delay.
		StopAllCoroutines();
		StartCoroutine(CoParentToPlayer(1.0f, 0.5f));
    }
	
	IEnumerator CoParentToPlayer(float delayParent, float delayFollow)
	{
		yield return new WaitForSeconds(delayParent);
        myTransform.parent = playerTransform;
		yield return new WaitForSeconds(delayFollow);
		camFollow.enabled = false;
	}
	
	public void StopFollowAndForceParent()
	{
		StopAllCoroutines();
		myTransform.parent = playerTransform;
		camFollow.enabled = false;
	}
    #endregion
}
