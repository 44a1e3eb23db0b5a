/*
 * Breakable obstacle with an intact and a destroyed model. DestroyStart ignores the lane, swaps to
 * the destroyed model, disables the collider and plays Destroy at triple speed, and ResetObstacle
 * restores the intact model and the collider.
 */
using UnityEngine;

public class ObstacleBManager : ObstacleManager 
{
	public GameObject staticGO;
	public GameObject destroyedGO;
	public Animation destroyAnimation;
	public Collider myCollider;

	public bool isLog;

	void Start()
	{
		destroyAnimation["Destroy"].speed = 3.0f;
	}

	public override void DestroyStart(int lane)
	{
		staticGO.SetActive(false);
		destroyedGO.SetActive(true);
		myCollider.enabled = false;
		destroyAnimation.Play("Destroy");
	}

	public override void ResetObstacle ()
	{
		destroyedGO.SetActive(false);
		staticGO.SetActive(true);
		myCollider.enabled = true;
	}

	public override int WhoAmI ()
	{
		// 1 marks a log and 0 a locker, matching the base type-id convention.
		if(isLog)
			return 1;
		else
			return 0; 
	}
}
