using UnityEngine;
using System.Collections;

/// <summary>
/// A quest card on the results screen: hidden or shown, and sliding in ("QuestEnter" clip) or out
/// ("QuestExit" clip) after a delay.
/// </summary>
public class QuestAnim : MonoBehaviour
{
	public Animation myAnim;
	
	private const string enterClip = "QuestEnter";
	private const string exitClip = "QuestExit";
	
	#region Public Methods
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public void Show()
	{
		gameObject.SetActive(true);
	}
	
	public void PlayEnter(float delay, bool playSound)
	{
		StartCoroutine(CoPlay(enterClip, delay, playSound));
	}
	
	public void PlayExit(float delay, bool playSound)
	{
		StartCoroutine(CoPlay(exitClip, delay, playSound));
	}
	
	/// <summary>
	/// For a card that was not on screen: it is put at once at the start of the enter clip (out of
	/// view) and slides in after the delay.
	/// </summary>
	public void PlayEnterHidden(float delay, bool playSound)
	{
		AnimationState state = myAnim[enterClip];
		state.time = 0f;
		// Speed 0 holds the first frame until CoPlay starts the clip.
		state.speed = 0f;
		myAnim.Play(enterClip);
		StartCoroutine(CoPlay(enterClip, delay, playSound));
	}
	#endregion
	
	IEnumerator CoPlay(string clip, float delay, bool playSound)
	{
		yield return new WaitForSeconds(delay);
		myAnim[clip].time = 0f;
		myAnim[clip].speed = 1f;
		myAnim.Play(clip);
		if (playSound && PlayerControl.Instance.IsAudioFxEnabled())
		{
			AudioController.Play("PageFlip");
		}
	}
}
