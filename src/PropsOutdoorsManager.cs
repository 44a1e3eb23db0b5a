using UnityEngine;

/// <summary>
/// On an outdoor props tile: remembers which of PathGenerator's ground and tree props go on which
/// side (0 left, 1 right) and instantiates them once as children.
/// </summary>
public class PropsOutdoorsManager : MonoBehaviour
{
	/// <summary>
	/// Distance from the tile's centre line to a prop, along the tile's right axis.
	/// </summary>
	public float lateralOffset = 2.5f;
	
	private int groundIndex = -1;
	private int groundSide;
	private int treeIndex = -1;
	private int treeSide;
	private bool propsInstantiated = false;
	
	#region Public Methods
	public void SetPendingPropGroundFixed(int index, int side)
	{
		groundIndex = index;
		groundSide = side;
	}
	
	public void SetPendingPropTreeFixed(int index, int side)
	{
		treeIndex = index;
		treeSide = side;
	}
	
	/// <summary>
	/// Does nothing after the first call. A tile given no tree gets only its ground prop.
	/// </summary>
	public void TryInstantiateProps()
	{
		if (propsInstantiated)
		{
			return;
		}
		propsInstantiated = true;
		
		if (groundIndex >= 0)
		{
			InstantiateProp(PathGenerator.Instance.outdoorsPropsGround[groundIndex], groundSide);
		}
		if (treeIndex >= 0)
		{
			InstantiateProp(PathGenerator.Instance.outdoorsPropsTrees[treeIndex], treeSide);
		}
	}
	#endregion
	
	private void InstantiateProp(GameObject prefab, int side)
	{
		float sign = (side == 0) ? -1f : 1f;
		Vector3 pos = transform.position + transform.right * (lateralOffset * sign);
		GameObject prop = Instantiate(prefab, pos, transform.rotation) as GameObject;
		prop.transform.parent = transform;
	}
}
