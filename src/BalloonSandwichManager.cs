using UnityEngine;

/// <summary>
/// The balloon sandwich of the intro cutscene.
/// </summary>
public class BalloonSandwichManager : MonoBehaviour
{
	public Animation myAnim;
	
	#region Public Methods
	/// <summary>
	/// Plays the default clip from its start, even if it has played before.
	/// </summary>
	public void ForceAnimation()
	{
		gameObject.SetActive(true);
		myAnim.Stop();
		myAnim.Play();
	}
	#endregion
}
