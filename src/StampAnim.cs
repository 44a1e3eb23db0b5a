/*
 * Plays the "Stamp" animation after a delay, revealing the sprite and label as it starts and
 * optionally playing a sound once the clip's length has elapsed. isPlaying marks the running
 * coroutine, so ForceFinish can jump to the final frame, while ResetAndHide rewinds and hides
 * again.
 */
using UnityEngine;
using System.Collections;

public class StampAnim : MonoBehaviour {
	public Animation myAnim;
	public UISprite sprite;
	public UILabel label;

	public bool hideOnStart = true;

	private bool isPlaying;

	void Awake() {
		if ( hideOnStart ) {
			if ( sprite != null )
				sprite.enabled = false;
			if ( label != null )
				label.enabled = false;
		}
	}

	public void PlayStamp( float delay, bool playSound ) {
		StartCoroutine( CoPlayForward( delay, playSound ) );
	}
	
	IEnumerator CoPlayForward( float delay, bool playSound ) {
		isPlaying = true;
		yield return new WaitForSeconds( delay );
		// Restores normal speed, since ForceFinish leaves the clip at speed 0.
		myAnim[ "Stamp" ].speed = 1f;
		myAnim.Play();
		if ( sprite != null )
			sprite.enabled = true;
		if ( label != null )
			label.enabled = true;
		// The sound waits the clip's full length, landing at its end.
		yield return new WaitForSeconds( myAnim[ "Stamp" ].length );
		if ( playSound && PlayerControl.Instance.IsAudioFxEnabled() )
			AudioController.Play( "Stamp" );
		isPlaying = false;
	}

	public void StopAndShow() {
		StopAllCoroutines();
		isPlaying = false;
		myAnim.Stop();
		sprite.enabled = true;
	}

	public void ResetAndHide() {
		isPlaying = false;
		myAnim.Stop();
		myAnim[ "Stamp" ].time = 0;
		if ( hideOnStart ) {
			if ( sprite != null )
				sprite.enabled = false;
			if ( label != null )
				label.enabled = false;
		}
	}

	public void ForceFinish() {
		if ( isPlaying ) {
			isPlaying = false;
			StopAllCoroutines();
			myAnim[ "Stamp" ].time = myAnim[ "Stamp" ].length;
			// Zero speed holds the final frame.
			myAnim[ "Stamp" ].speed = 0;
			sprite.enabled = true;
			if ( label != null )
				label.enabled = true;
		}
	}
}
