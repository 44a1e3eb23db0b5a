/*
 * Obstacle that animates when hit. DestroyStart ignores the lane, disables the collider and plays
 * HitAttack at triple speed, and ResetObstacle re-enables the collider.
 */
using UnityEngine;

public class ObstacleBCManager : ObstacleManager 
{
	public Animation destroyAnimation;
	public Collider myCollider;

	void Start()
	{
		destroyAnimation["HitAttack"].speed = 3.0f;
		destroyAnimation["HitCrash"].speed = 1.5f;
	}

	public override void DestroyStart(int lane)
	{
		myCollider.enabled = false;
		destroyAnimation.Play("HitAttack");
	}

	public override void ResetObstacle ()
	{
		myCollider.enabled = true;
	}

	public void CrashAnimation()
	{
		destroyAnimation.Play("HitCrash");
	}

	public override int WhoAmI ()
	{
		return 2; 
	}

	void OnEnable()
	{
		// Rewinding, sampling and stopping makes a re-enabled obstacle show the first frame, not
		// wherever an earlier clip ended.
		destroyAnimation["HitAttack"].time = 0.0f;
		destroyAnimation["HitCrash"].time = 0.0f;
		destroyAnimation.Sample();
		destroyAnimation.Stop();
	}
}
