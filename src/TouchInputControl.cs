using UnityEngine;

/// <summary>
/// Turns touch swipes into player orders, and handles back for pause and the quit prompt in the
/// game scene.
/// </summary>
public class TouchInputControl : MonoBehaviour {
 
	private float minSwipeMagnitude = 25.0f;        // Minimum magnitude of the pointer delta to be considered a swipe
	/// <summary>
	/// Fires once the swipe has lasted more than 0.01 s or travelled more than 30 px.
	/// </summary>
	private float minSwipeDuration = 0.01f;         // Minimum duration of a swipe
	private float maxSwipeLenght = 30.0f;           // Maximum lenght that a swipe can travel. After this point the swipe gesture end if any still follows
	private bool swipeStarted = false;              // Flag set while trying to detect swpie gestures
	private bool swipeEnd = false;                  // Flag returned when the swipe has been detected
 
    private PlayerControl.InputOrders inputType;
	private float swipeStartTime;
	private Vector2 swipeStartPosition;
	private int swipeTouchId;

	void Start () {
		Screen.sleepTimeout=SleepTimeout.NeverSleep;
	}

	void Update () {
		// Back is ignored after a crash. Otherwise the first press pauses, then further presses
		// show or hide the quit prompt.
		if(Input.GetKeyDown(KeyCode.Escape) && !PlayerControl.Instance.IsPlayerCrashed()){//GameScene
			if(!PlayerControl.Instance.IsGamePaused())
				PlayerControl.Instance.PauseToggle();
			else if(!ButtonActions.Instance.IsPromptQuitShowing())
				ButtonActions.Instance.ShowPromptQuitGame();
			else
				ButtonActions.Instance.HidePromptQuitGame();
		}
		
		if(Input.touchCount>0){
			for(int i=0; i<Input.touchCount; i++){
				Touch touch=Input.GetTouch(i);
				
				// Update the swipe start position when the touch has began
				if(!swipeStarted && touch.phase==TouchPhase.Began)
					swipeStartPosition=touch.position;
				
				// If the touch has began to be moved but there is no swipe detected started
				if(touch.phase==TouchPhase.Moved && !swipeStarted && !swipeEnd){
					// If the movement is over the swipe minimum length
					if((touch.position-swipeStartPosition).magnitude>minSwipeMagnitude){
						swipeStarted=true;
						swipeEnd=false;
						swipeStartTime=Time.time;
						swipeTouchId=touch.fingerId;
						
						// Retrieve the current swipe direction and assign to the public variables
						Vector2 swipeDirection=touch.deltaPosition;
						if(Mathf.Abs(swipeDirection.x)>Mathf.Abs(swipeDirection.y)){//horizontal movement is higher than vertical
							if(swipeDirection.x>0){
								inputType=PlayerControl.InputOrders.SwipeRight;
							}
							else{
								inputType=PlayerControl.InputOrders.SwipeLeft;
							}
						}
						else{//vertical movement is higher than horizontal
							if(swipeDirection.y>0){
								inputType=PlayerControl.InputOrders.SwipeUp;
							}
							else{
								inputType=PlayerControl.InputOrders.SwipeDown;
							}
						}
					}
				}
				
				// Check if the swipe has finished, the time has passed or the lenght is reached
				if(swipeStarted && !swipeEnd && touch.fingerId==swipeTouchId){
					if(Time.time-swipeStartTime>minSwipeDuration
					|| Vector2.Distance(swipeStartPosition,touch.position)>maxSwipeLenght){
							swipeEnd=true;
							PlayerControl.Instance.ProcessInput(inputType);
					}
				}
				
				// End the phase if the touch has canceled or ended
				if(swipeStarted && touch.fingerId==swipeTouchId){
					// Lifting or cancelling the tracked finger re-arms detection.
					if(touch.phase==TouchPhase.Canceled || touch.phase==TouchPhase.Ended){
						swipeEnd=false;
						swipeStarted=false;
					}
				}
			}
		}
	}
}
