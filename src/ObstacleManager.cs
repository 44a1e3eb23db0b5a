using UnityEngine;

public class ObstacleManager : MonoBehaviour 
{
	/// <summary>
	/// Subclasses override this; lane is -1, 0 or 1 when the obstacle type cares about direction.
	/// </summary>
	public virtual void DestroyStart(int lane) //what happens when the object gets attacked by a player during their attack state
	{
		Debug.Log("Warning! Non overridden function.");
	}

	public virtual void ResetObstacle() //turns the ObstacleATypee to default and deletes any remaining effects
	{
		Debug.Log("Warning! Non overridden function.");
	}

	public virtual int WhoAmI() //use for knowing when a door or log has been destroyed
	{
		// -1 means the obstacle is neither a door nor a log.
		return -1; 
	}
}
