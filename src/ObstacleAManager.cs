using UnityEngine;

public class ObstacleAManager : ObstacleManager 
{
	public Transform meshTransform;
	public Transform mesh2OptionalTransform; 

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
			mesh2OptionalTransform.Rotate(0.0f, Random.Range(-19,19), 0.0f);
		}
	}
}
