using UnityEngine;
using System.Collections;

/// <summary>
/// Tracks level and experience, saves them to PlayerPrefs and animates the game-over bar. Instance
/// is the last one to run Awake.
/// </summary>
public class XpManager : MonoBehaviour {
	public static XpManager Instance;
	public UISlider xpBar;
	public ChangeLabelText levelLabel;
	public ChangeLabelText xpToNextLevelLabel;
	public ButtonFunctions bfFullscreenButton;
	public StampAnim levelStamp;
	public ButtonFunctions bfTweetButton;
	public GameObject promptLevelMaxGO;
	public PromptAnim promptLevelMaxAnim;
	public ChangeLabelText labelLevelMax;
	public ButtonFunctions bfButton1;
	public ButtonFunctions bfButton2;
	public ButtonFunctions bfButton3;
	public Animation gameOverHUDAnim;
	/// <summary>
	/// Level 1 needs 100 xp. Each level after that needs 1.1 times the one before, so level 3 needs
	/// 100*1.1*1.1 = 121.
	/// </summary>
	private float xpBaseLevel1 = 100;
	private float xpToBeatFactorOverLevel = 1.1f;
	private float xpQuestFactorOverLevel = 1.07f;
	
	private int currentLevel;//level to be beaten. The game starts with level 1 which unlocks a new quest
	private int currentXp;
	private int xpToBeat;//thresold to reach to beat that level
	private float xpToBeatInverse;
	private int prevXpGained;
	private int prevCurrentXp;
	private int prevXpToBeat;
	/// <summary>
	/// The value 0 makes ProcessXpGUIInstantly treat any saved level as newly gained.
	/// </summary>
	private int prevCurrentLevel=1;//necessary to update the features ui just once. set to 0 to disable that feature
	
	private int XpGainedGUILimit;
	
	private int xpGUI;
	private int levelGUI;
	private int xpGainedGUI;
	private float prevXpToBeatInverse;
	private bool prevXpDataSaved;

	private int maxLevel = 50;
	
	private bool achieve10L;
	private bool achieve20L;
	private bool achieve30L;
	private bool achieve40L;
	private bool achieve50L;
	private bool achieve100L;
	
	/// <summary>
	/// On a fresh install all three keys read 0, so xpToBeat is 0 until InitXpValues runs.
	/// </summary>
	void Awake () {
		Instance=this;
		currentLevel=PlayerPrefs.GetInt("cl");
		currentXp=PlayerPrefs.GetInt("cxp");
		xpToBeat=PlayerPrefs.GetInt("xptb");
	}

	void Start () {
		// When xpToBeat is 0 this yields infinity rather than throwing, because it is float
		// division.
		xpToBeatInverse=1f/xpToBeat;
		xpBar.value=currentXp*xpToBeatInverse;
		xpToNextLevelLabel.SetLabelText((xpToBeat-currentXp)+"");
		levelLabel.SetLabelText(""+currentLevel);
		// Passing zero gain records the starting snapshot that the GUI animation counts up from.
		GainXpData(0);
		// Clears the snapshot flag so the first real gain of a game takes a new baseline.
		prevXpDataSaved=false;
	}
	
	void Update () {
		// While the game-over HUD plays, the bar follows the counting coroutine, clamped to the
		// target xp, at the old level's scale.
		if(gameOverHUDAnim.isPlaying){
			xpBar.value = 0;
			if(XpGainedGUILimit>0){
				float value = xpGUI;
				value=Mathf.Clamp(value,0,(prevCurrentXp+XpGainedGUILimit));
				xpBar.value = value*prevXpToBeatInverse;
			}
			else xpBar.value=currentXp*prevXpToBeatInverse;
		}
	}
	
	//this function is to start the game, so when the game is restarted from the scratch, because nothing
	//was saved in the scratch.
	public void InitXpValues(){
		currentLevel=1;
		currentXp=0;
		xpToBeat=(int)xpBaseLevel1;
		xpToBeatInverse=1f/xpToBeat;
		SaveXpValues();
		xpToNextLevelLabel.SetLabelText((xpToBeat-currentXp)+"");
		levelLabel.SetLabelText(""+currentLevel);
		xpBar.value=0;
	}
	
	//this function keeps track of level and xp gained, and commits it to disk, resulting in permanent changes
	//it is possible to change all those values just once if PlayerPref is set faster, but the GUI wouldn't
	//change until we cram all those variables somewhere and work on them in the GUI. That method would be way
	//faster, although there are limitations not worth enough to be implemented. The best advise to increase
	//performance is to update GUI once and save once too. GUI should be updated per day, not multiple times
	//per level and then forgotten until next game.
	public void GainXpData(int xpGained){
		// The prev* fields freeze the state from before this game, so the GUI can replay the gain
		// later from where it started.
		if(!prevXpDataSaved){//first time coming
			prevXpDataSaved=true;
			prevCurrentXp=currentXp;
			prevCurrentLevel=currentLevel;
			prevXpToBeat=xpToBeat;
			prevXpToBeatInverse=1f/prevXpToBeat;
			xpGUI=currentXp;
			levelGUI=currentLevel;
			xpGainedGUI=0;
			prevXpGained=xpGained;
			XpGainedGUILimit=xpGained;
		}
		else{//it's not the first time to be here, so we need to accumulate xp gained during this game
			prevXpGained+=xpGained;
			XpGainedGUILimit+=xpGained;
		}

		//save everything as usual
		int previousCurrentXp = currentXp;
		int xpGainedTemp = xpGained;
		currentXp+=xpGained;
		// Several levels can be gained in one call. For example, at 90/100 a gain of 40 reaches
		// level 2 with 30/110. The guard on xpToBeat keeps a zero threshold from looping forever.
		while(xpToBeat>0 && currentXp>=xpToBeat){
			currentLevel++;
			xpGainedTemp-=(xpToBeat-previousCurrentXp);
			previousCurrentXp=0;
			currentXp=xpGainedTemp;
			xpToBeat=CalculateXpToBeat(currentLevel);
		}
		xpToBeatInverse=1f/xpToBeat;
		SaveXpValues();
		
		//unlock achievements
		if(!achieve10L && currentLevel>=10){
			achieve10L=true;
			PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_LEVEL_10", true);
		}
		if(!achieve20L && currentLevel>=20){
			achieve20L=true;
			PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_LEVEL_20", true);
		}		
		if(!achieve30L && currentLevel>=30){
			achieve30L=true;
			PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_LEVEL_30", true);
		}
		if(!achieve40L && currentLevel>=40){
			achieve40L=true;
			PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_LEVEL_40", true);
		}
		if(!achieve50L && currentLevel>=50){
			achieve50L=true;
			PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_LEVEL_50", true);  
			// The level-100 achievement is only revealed once level 50 is reached.
			PlayGameServices.revealAchievement("ACHIEVEMENT_ID_LEVEL_100");
		}
		if(!achieve100L && currentLevel>=100){
			achieve100L=true;
			PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_LEVEL_100", true);
		}
	}

	//this function takes care of updating the GUI independent of the game module. It updates level and xp
	//based on feature ui changes. Wrap it in another function that takes care of all planning and guarantee
	//that GainXpGUI()'s routine is respected, otherwise variables would be lost
	public void GainXpGUI(float initialDelay){
		// A level-up stamp and tweet button from an earlier game are cleared for this one.
		levelStamp.ResetAndHide();
		bfTweetButton.DeactivateInScene();
		StartCoroutine(CoCountXp(initialDelay));
	}
	
	IEnumerator CoCountXp(float initialDelay){
		// With nothing gained, the routine only disables the fullscreen button and does not reset
		// the snapshot.
		if(XpGainedGUILimit==0){//no xp in game. We end up there because no quest was completed
			bfFullscreenButton.DeactivateInScene();//stop taking inputs from going to the feature button
			yield return null;
		}
		else{//XpGained>0, normal routine
			yield return new WaitForSeconds(initialDelay);

			//increment xp gui from 0 to XpGainedGUILimit, totalling 'current level' xp
			bool levelIncreased=false;
			// Each step is 0.4% of the threshold, taken every 0.01 s. That fills a whole level in
			// about 250 steps.
			float step=0.01f*prevXpToBeat*0.4f;
			float fCurrentXp=xpGUI;
			// Counted from the level's 0 xp after a level-up, as xpGainedGUI is.
			int initialXpGui=xpGUI-xpGainedGUI;
			while(xpGainedGUI<XpGainedGUILimit){
				int  oldXpGUI=xpGUI;
				fCurrentXp=Mathf.Clamp(fCurrentXp+step,0,prevCurrentXp+XpGainedGUILimit);
				xpGUI=(int)fCurrentXp;
				xpGainedGUI+=xpGUI-oldXpGUI;
				// The overflow past the threshold is kept in xpGUI for the next level.
				if(xpGUI>=prevXpToBeat){
					levelIncreased=true;
					break;
				}
				xpBar.value = fCurrentXp*prevXpToBeatInverse;
				xpToNextLevelLabel.SetLabelText((prevXpToBeat-xpGUI)+"");
				yield return new WaitForSeconds(0.01f);
			}

			if(levelIncreased){
				xpGUI=xpGUI-prevXpToBeat;
				levelGUI++;
				xpGainedGUI=xpGUI;//adjust current xp gained to match restart at 0 xp
				// Takes off the part of the gain that was used to finish this level, counted from
				// where this pass began.
				XpGainedGUILimit=XpGainedGUILimit-(prevXpToBeat-initialXpGui);//adjust limit to match restart at 0 xp
				prevXpToBeat=CalculateXpToBeat(levelGUI);//this carries over to next level
				prevXpToBeatInverse=1f/prevXpToBeat;
				
				xpBar.value=xpGUI*prevXpToBeatInverse;
				xpToNextLevelLabel.SetLabelText((prevXpToBeat-xpGUI)+"");
				levelLabel.SetLabelText(""+levelGUI);
				levelStamp.PlayStamp(0,false);
				bfTweetButton.ActivateInScene();
				
				// Each multiple of 50 levels is handled once, by comparing it with the stored
				// reset count.
				if(levelGUI/maxLevel > PlayerPrefs.GetInt("lvRstdT",0)){
					int timesReseted = levelGUI/maxLevel;
					PlayerPrefs.SetInt("lvRstdT",timesReseted);
					ResetQuestsLevel(timesReseted);
				}
				else{
					// Starts a new pass for the remaining gain at the next level's threshold.
					StartCoroutine(CoCountXp(0.5f));
				}
			}
			
			// When every gained point has been shown, the bar snaps to the stored values and the
			// snapshot is cleared.
			if(xpGainedGUI>=XpGainedGUILimit){
				//reset values
				prevXpDataSaved=false;
				prevXpGained=0;
				XpGainedGUILimit=0;
				prevCurrentLevel=0;
				bfFullscreenButton.DeactivateInScene();
				
				xpBar.value=currentXp*xpToBeatInverse;
				xpToNextLevelLabel.SetLabelText((xpToBeat-currentXp)+"");
				levelLabel.SetLabelText(""+currentLevel);
			}
		}
	}
	
	/// <summary>
	/// Moves the level to the exact multiple of 50 and zeroes the xp. This also stops any running
	/// count animation.
	/// </summary>
	private void ResetQuestsLevel(int timesReseted){
		StopAllCoroutines();
		
		//level to the new level and  reset xp
		currentLevel=maxLevel*timesReseted;
		currentXp=0;//reset xp because we clear quest as level up.
		
		bfTweetButton.ActivateInScene();//enable tweet button again for new stamp
		if(levelStamp.gameObject.activeInHierarchy) levelStamp.PlayStamp(0,false);
		levelLabel.SetLabelText(""+currentLevel);
		xpToBeat=CalculateXpToBeat(currentLevel);
		xpToBeatInverse=1f/xpToBeat;
		SaveXpValues();
		xpToNextLevelLabel.SetLabelText((xpToBeat-currentXp)+"");
		levelLabel.SetLabelText(""+currentLevel);
		xpBar.value=0;

		//esto por si nos la "tumben" en caliente y borren
		prevXpDataSaved=false;
		prevXpGained=0;
		XpGainedGUILimit=0;
		prevCurrentLevel=0;
		
		//deshabilitar botones
		bfButton1.DisableCollider();
		bfButton2.DisableCollider();
		bfButton3.DisableCollider();
		
		//activate prompt
		promptLevelMaxGO.SetActive(true);
		labelLevelMax.SetLabelText("You reached level "+currentLevel+", and that ain't hay! Things got quite tough, so quests will reset its difficulty, but be calm, you will keep your level!");
		promptLevelMaxAnim.PlayForward();
	}
	
	/// <summary>
	/// Skips the count animation and shows the stored values at once. Afterwards it runs the same
	/// level-50 reset check.
	/// </summary>
	public void ProcessXpGUIInstantly(){//processes the gui up to its real points instantly
		StopAllCoroutines();//cortamos la corrutina anterior para arrancarla enseguida
		
		//increment level if at least one was gained in the previous game
		int currentLevelThisGame=currentLevel;
		if(currentLevelThisGame!=prevCurrentLevel){//if level was added in the last game
			bfTweetButton.ActivateInScene();//enable tweet button again for new stamp
			if(levelStamp.gameObject.activeInHierarchy) levelStamp.PlayStamp(0,false);
			levelLabel.SetLabelText(""+currentLevel);
		}
		xpBar.value=currentXp*xpToBeatInverse;
		xpToNextLevelLabel.SetLabelText((xpToBeat-currentXp)+"");
		
		prevXpDataSaved=false;
		prevXpGained=0;
		XpGainedGUILimit=0;
		prevCurrentLevel=0;
		bfFullscreenButton.DeactivateInScene();//the count is done, so a second tap cannot stamp again
		
		if(currentLevel/maxLevel > PlayerPrefs.GetInt("lvRstdT",0)){
			int timesReseted=currentLevel/maxLevel;
			PlayerPrefs.SetInt("lvRstdT",timesReseted);
			ResetQuestsLevel(timesReseted);
		}
	}

	//im sure this routine is not optimum, but new formulas would mean to recalculate every previous level again
	public int CalculateXpToBeat(int levelToCalculate){//calculate xp to beat on arbitrary level
		float xpOverLevel = xpBaseLevel1;
		int levelToBeat = Mathf.Clamp(levelToCalculate%maxLevel,1,maxLevel);//level to beat
		for(int i = 1; i<levelToBeat; i++){
			xpOverLevel*=xpToBeatFactorOverLevel;
		}
		return (int)(xpOverLevel);
	}

	//on load shows what you last earned. Use ProcessXpGuiInstantly() and GainXpGui to match what you earned
	//and update gui with results
	private void SaveXpValues(){
		PlayerPrefs.SetInt("cl",currentLevel);
		PlayerPrefs.SetInt("cxp",currentXp);
		PlayerPrefs.SetInt("xptb",xpToBeat);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The base is 100*1.07^(relative level-1), then multiplied by 0.6 and by a random 1.0 to 1.1.
	/// At relative level 1 this gives 60 to 66.
	/// </summary>
	public int GetXpForQuest(){
		float xpBonus = xpBaseLevel1;
		int currentLevelRelative=Mathf.Clamp(currentLevel%maxLevel,1,maxLevel);
		for(int i=1; i<currentLevelRelative; i++){
			xpBonus*=xpQuestFactorOverLevel;
		}
		xpBonus*=0.6f;
		xpBonus*=Random.Range(1.0f,1.1f);
		return (int)xpBonus;
	}

	public int GetCurrentRelativeLevel(){
		return Mathf.Clamp(currentLevel%maxLevel,1,maxLevel);
	}

	public void DeactivateFullscreenButton(){//for paused game. Used by ButtonFunctions
		bfFullscreenButton.DeactivateInScene();
	}
}
