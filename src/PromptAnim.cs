using UnityEngine;
using System.Collections;

/// <summary>
/// Plays a prompt's "Prompt" clip forward to show it, or backwards to hide it and then turns this
/// object off.
/// </summary>
public class PromptAnim : MonoBehaviour
{
	public Animation myAnim;
	/// <summary>
	/// Seconds PlayForward waits before the clip starts; the prompt holds its first frame
	/// meanwhile.
	/// </summary>
	public float delayForward = 0f;
	
	private const string clipName = "Prompt";
	private float animSpeed = 1f;
	
	#region Public Methods
	public void PlayForward()
	{
		StopAllCoroutines();
		StartCoroutine(CoPlayForward());
	}
	
	public void PlayReverseAndDeactivate()
	{
		StopAllCoroutines();
		StartCoroutine(CoPlayReverseAndDeactivate());
	}
	
	/// <summary>
	/// Applies from the next PlayForward or PlayReverseAndDeactivate on.
	/// </summary>
	public void SetAnimSpeed(float speed)
	{
		animSpeed = speed;
	}
	#endregion
	
	IEnumerator CoPlayForward()
	{
		AnimationState state = myAnim[clipName];
		state.time = 0f;
		if (delayForward > 0f)
		{
			// Speed 0 holds the first frame, so the prompt does not show in its final pose while
			// it waits.
			state.speed = 0f;
			myAnim.Play(clipName);
			yield return new WaitForSeconds(delayForward);
			state.time = 0f;
		}
		state.speed = animSpeed;
		myAnim.Play(clipName);
	}
	
	IEnumerator CoPlayReverseAndDeactivate()
	{
		AnimationState state = myAnim[clipName];
		state.time = state.length;
		state.speed = -animSpeed;
		myAnim.Play(clipName);
		// A clip played backwards stops once it reaches its start.
		while (myAnim.IsPlaying(clipName))
		{
			yield return null;
		}
		gameObject.SetActive(false);
	}
}
