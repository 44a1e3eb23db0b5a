/*
 * Steps a mesh's UVs down one row every stepDuration seconds, like a flipbook over nRows rows, and
 * restarts from the original UVs whenever ResetUVAnimation is called.
 */
using UnityEngine;
using System.Collections;

public class UVanimation : MonoBehaviour 
{
	public MeshFilter slashMesh;
	public int nRows;
	public float stepDuration = 0.1f;
	private float step; 
	private float tile; 
	private Vector2[] initialUVs;

	void Start ()
	{
		// Row height in UV space; for example, nRows 4 gives 0.25.
		step = 1.0f / nRows;
		Mesh mesh = slashMesh.mesh;
		// Kept so each reset can restore the unshifted UVs.
		initialUVs = mesh.uv;
	}

	IEnumerator CoChangeUVs ()
	{
		yield return new WaitForSeconds (stepDuration);
		// The chain ends once tile reaches nRows, so 4 rows give 3 shifts after the starting row.
		tile+=1;
		if (tile < nRows) 
		{
						Mesh mesh = slashMesh.mesh;
						Vector2[] uvs = mesh.uv;

						for (int i = 0; i < uvs.Length; ++i) {
								uvs [i] = new Vector2 (uvs [i].x, uvs [i].y - step);
						}
						mesh.uv = uvs;
						// Each step starts the next one; a reset stops the running chain first.
						StartCoroutine (CoChangeUVs ());
				}
	}

	public void ResetUVAnimation()
	{
		tile = 0.0f;
		Mesh mesh = slashMesh.mesh;
		mesh.uv = initialUVs;
		StopAllCoroutines ();
		StartCoroutine (CoChangeUVs ());
	}
}
