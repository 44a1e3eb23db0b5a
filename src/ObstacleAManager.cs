using UnityEngine;

public class ObstacleAManager : ObstacleManager 
{
	public Transform meshTransform;
	public Transform mesh2OptionalTransform; 
	private float mesh2Tilt;

	void Start()
	{
		RandomRotation();
	}

	public override void ResetObstacle ()
	{
		RandomRotation();
	}

	void RandomRotation()
	{
		// Rotate adds to the current angle, so each reset turns the mesh further from where it
		// already was.
		meshTransform.Rotate(0.0f, Random.Range(0,360), 0.0f);
		if(mesh2OptionalTransform != null)
		{
			//needed exclusively for Cowboy Obstacle A
			// The tilt replaces the last one instead of adding to it.
			float tilt = Random.Range(-19,19);
			mesh2OptionalTransform.Rotate(0.0f, tilt - mesh2Tilt, 0.0f);
			mesh2Tilt = tilt;
		}
	}
}
