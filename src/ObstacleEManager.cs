/*
 * Door obstacle that picks a texture region by costume, breaks open with a lane-dependent
 * animation, and can switch the world's rendering. SetOutdoors marks the door. The next
 * DestroyStart or ForceShaderChange consumes that mark once and sets the PathGenerator shader and
 * both light intensities: outdoor values when the mark was set as starting, indoor values
 * otherwise. ResetObstacle clears the mark and restores the intact model, wall and collider for
 * reuse.
 */
using UnityEngine;

public class ObstacleEManager : ObstacleManager 
{
	public bool cowboyObstacle; 
	public bool ninjaObstacle;  
	public GameObject staticGO;
	public GameObject destroyedGO;

	public GameObject wallMesh;  //wall that lines up with the door, can be deactivated to prevent custom door collision detection

	public Animation destroyAnimation;
	public Collider myCollider;

	bool outdoorsObstacle = false;
	bool outdoorsStarting;
	public MeshFilter[] doorMeshes;

	float light1Indoors = 0.45f;
	float light2Indoors  = 0.25f;

	float light1Outdoors = 0.55f;
	float light2Outdoors = 0.35f;

	void Start()
	{
		destroyAnimation["DestroyCenter"].speed = 2.0f;
		destroyAnimation["DestroyLeft"].speed = 2.0f;
		destroyAnimation["DestroyRight"].speed = 2.0f;

		if(cowboyObstacle)
		{
			// Cowboy doors shift every UV down by 0.185 and ninja doors by 0.370. If both flags
			// are set, cowboyObstacle wins, and if neither is set, the UVs stay as they are.
			for (int i = 0; i < doorMeshes.Length; i++) 
			{
				Mesh spriteMesh = doorMeshes[i].mesh;
				Vector2[] uvs = spriteMesh.uv;
				for (int j=0; j<uvs.Length; j++) 
				{
					uvs[j] = new Vector2(uvs[j].x, uvs[j].y - 0.185f); 
				}
				spriteMesh.uv = uvs;
			}
		}
		else if(ninjaObstacle)
		{
			for (int i = 0; i < doorMeshes.Length; i++) 
			{
				Mesh spriteMesh = doorMeshes[i].mesh;
				Vector2[] uvs = spriteMesh.uv;
				for (int j=0; j<uvs.Length; j++) 
				{
					uvs[j] = new Vector2(uvs[j].x, uvs[j].y - 0.370f); 
				}
				spriteMesh.uv = uvs;
			}
		}
	}

	public override void DestroyStart(int lane)
	{
		staticGO.SetActive(false);
		destroyedGO.SetActive(true);
		myCollider.enabled = false;

		// Lane -1 plays DestroyLeft, 1 plays DestroyRight, and any other value, such as 0, plays
		// DestroyCenter.
		if(lane == -1)
			destroyAnimation.Play("DestroyLeft");
		else if(lane == 1)
			destroyAnimation.Play("DestroyRight");
		else
			destroyAnimation.Play("DestroyCenter");

		if(outdoorsObstacle)
		{
			// The mark is cleared first so the switch happens once per SetOutdoors; a later
			// ForceShaderChange then does nothing.
			outdoorsObstacle = false;
			if(outdoorsStarting)
			{
				PathGenerator.Instance.ApplyCurvedShader(true);
			    PathGenerator.Instance.worldLight1.intensity = light1Outdoors;
			    PathGenerator.Instance.worldLight2.intensity = light2Outdoors;
			}
			else
			{
				PathGenerator.Instance.ApplyNormalShader();
				PathGenerator.Instance.worldLight1.intensity = light1Indoors;
				PathGenerator.Instance.worldLight2.intensity = light2Indoors;
			}
		}
	}

	public override void ResetObstacle ()
	{
		destroyedGO.SetActive(false);
		staticGO.SetActive(true);
		wallMesh.SetActive(true);
		myCollider.enabled = true;
		outdoorsObstacle = false;
	}

	public void SetOutdoors (bool starting)
	{
		outdoorsObstacle = true;
		outdoorsStarting = starting;

		if (outdoorsObstacle && !outdoorsStarting) 
		{
			// Only a door marked as not starting hides its wall; ResetObstacle shows it again.
			wallMesh.SetActive(false);
		}
	}

	public bool IsOutdoors ()
	{
		return outdoorsObstacle;
	}

	public void ForceShaderChange()
	{
		// Same one-time switch as in DestroyStart, without the destroy animation or the collider
		// change.
		if(outdoorsObstacle)
		{
			outdoorsObstacle = false;
			if(outdoorsStarting)
			{
				PathGenerator.Instance.ApplyCurvedShader(true);
				PathGenerator.Instance.worldLight1.intensity = light1Outdoors;
				PathGenerator.Instance.worldLight2.intensity = light2Outdoors;
			}
			else
			{
				PathGenerator.Instance.ApplyNormalShader();
				PathGenerator.Instance.worldLight1.intensity = light1Indoors;
				PathGenerator.Instance.worldLight2.intensity = light2Indoors;
			}
		}
	}

	public override int WhoAmI()
	{
		return 3;
	}
}
