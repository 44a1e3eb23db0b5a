/*
 * Obstacle that, with even odds at Start, shifts its corkboard UVs down by 0.292 to show another
 * texture region; reset does nothing.
 */
using UnityEngine;

public class ObstacleDManager : ObstacleManager 
{
	public MeshFilter corkboardMesh;

	void Start()
	{
		if(Random.value < 0.5f)
		{
			Mesh spriteMesh = corkboardMesh.mesh;
			Vector2[] uvs = spriteMesh.uv;
			for (int i=0; i<uvs.Length; i++) 
			{
				uvs[i] = new Vector2(uvs[i].x, uvs[i].y - 0.292f); 
			}
			spriteMesh.uv = uvs;
		}
	}

	public override void ResetObstacle ()
	{

	}
}
