/*
 * Keeps three quest slots, a distance quest, a destroy-obstacle quest and a miscellaneous quest,
 * saved in PlayerPrefs and shown on labels, stamps and panel animations. On Start it restores the
 * saved slots and treats a missing objective as an empty slot (Nothing). UpdateQuests rolls a
 * fresh set only when all three slots are empty. Each Assign method picks a random type, scales
 * its objective to the player's relative level with a linear formula, resets the matching progress
 * key and saves the title, objective and xp. The Clear methods empty a slot, grant its xp and mark
 * it as completed this run, and UpdateQuestGUI later uses those marks to time the stamps, the xp
 * bar and the quest swap animations.
 */
using UnityEngine;
using System.Collections;

public class QuestManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake so other objects can reach it before any Start runs; if several instances
	/// exist, the last Awake wins.
	/// </summary>
	public static QuestManager Instance;

	// Questsssss
	public enum QuestRunType { Nothing, RunMetersT, RunMetersG, End };
	/// <summary>
	/// Apart from Nothing, T and G variants alternate, so every total (T) type has an odd value (1,
	/// 3, 5, 7) and every single-run (G) type an even one. IsQuestDestroyTotal and
	/// GetQuestDestroyObstacleType rely on this order, so new members must keep the pairs.
	/// </summary>
	public enum QuestDestroyType { Nothing, DestroyAnyT, DestroyAnyG, DestroyLockersT, DestroyLockersG, DestroyDartboardsT, DestroyDartboardsG, DestroyLogsT, DestroyLogsG, End };
	/// <summary>
	/// Values run from KeepLaneSecsG = 1 to TradeCoins = 7. Only the two CollectCoins types use
	/// quest3objectiveCoins; the rest use quest3objectiveF.
	/// </summary>
	public enum QuestMiscType { Nothing, KeepLaneSecsG, FindTreasureG, CollectCoinsT, CollectCoinsG, BeNinjaSecsG, BeCowboySecsG, TradeCoins, End };

	public StampAnim quest1Stamp;
	public StampAnim quest2Stamp;
	public StampAnim quest3Stamp;
	public ChangeLabelText quest1Label;
	public ChangeLabelText quest2Label;
	public ChangeLabelText quest3Label;
	public QuestAnim quest1anim;
	public QuestAnim quest2anim;
	public QuestAnim quest3anim;

	// XP
	public ChangeLabelText quest1xpLabel;
	public ChangeLabelText quest2xpLabel;
	public ChangeLabelText quest3xpLabel;
	public QuestXpManager questXp;

	/// <summary>
	/// Each length holds its enum's End value and serves as the exclusive upper bound of
	/// Random.Range in the Assign methods.
	/// </summary>
	private int runQuestsLength;
	private int destroyQuestsLength;
	private int miscQuestsLength;
	private QuestRunType quest1;
	/// <summary>
	/// -1 marks no objective; RecoverQuests turns a slot whose stored objective is -1 into Nothing.
	/// </summary>
	private int quest1objective = -1;
	private QuestDestroyType quest2;
	private int quest2objective = -1;
	private QuestMiscType quest3;
	/// <summary>
	/// Used only by CollectCoins quests and set to -1 for every other misc type.
	/// </summary>
	private int quest3objectiveCoins = -1;
	/// <summary>
	/// Seconds objective for the timed misc quests, stored in PlayerPrefs as an int; it is -1 for
	/// coin quests.
	/// </summary>
	private float quest3objectiveF = -1f;
	private int quest1xp;
	private int quest2xp;
	private int quest3xp;

	/// <summary>
	/// Set by UpdateQuests when it rolls a new set, and cleared by UpdateQuestGUI the one time it
	/// plays the swap animation.
	/// </summary>
	private bool resetQuestGUI;
	/// <summary>
	/// Set by the Clear methods and reset by UpdateQuestGUI. A slot completed during this run gets
	/// an animated stamp, while one completed in an earlier run is shown stamped at once.
	/// </summary>
	private bool quest1CompleteThisRun;
	private bool quest2CompleteThisRun;
	private bool quest3CompleteThisRun;
	/// <summary>
	/// Recomputed on every UpdateQuests call. It is true only when the firstTimeQuests key was
	/// still 0, and that same call then sets the key to 1.
	/// </summary>
	private bool firstTimeQuests;

	// Tutorial
	public GameObject tutorialAdviceLabel;

	void Awake ()
	{
		Instance = this;
	}

	void Start () {
		// End equals the member count including Nothing, e.g. 3 for QuestRunType, which gives
		// Random.Range(1, 3) and so RunMetersT or RunMetersG.
		runQuestsLength = (int) QuestRunType.End;
		destroyQuestsLength = (int) QuestDestroyType.End;
		miscQuestsLength = (int) QuestMiscType.End;
		// Must run after the lengths are set, since RecoverQuests may assign new quests through
		// UpdateQuests.
		RecoverQuests();
	}

	void RecoverQuests ()
	{
		// During the tutorial the saved quests are left untouched and the whole quest GUI is
		// hidden instead.
		if (!PathGenerator.Instance.IsTutorialActive()) {
			quest1 = (QuestRunType) PlayerPrefs.GetInt ("Q1");
			// The -1 default detects a cleared slot: ClearQuestRun deletes Q1O, so this read
			// returns -1 and the slot becomes Nothing.
			quest1objective = PlayerPrefs.GetInt ("Q1O", -1);
			// ClearQuestRun does not delete Q1X, so the label keeps the last xp value even for an
			// empty slot.
			quest1xp = PlayerPrefs.GetInt ("Q1X");
			quest1xpLabel.SetLabelText(quest1xp + " xp");
			if (quest1objective == -1)
				quest1 = QuestRunType.Nothing;

			quest2 = (QuestDestroyType) PlayerPrefs.GetInt("Q2");
			quest2objective = PlayerPrefs.GetInt ("Q2O", -1);
			quest2xp = PlayerPrefs.GetInt ("Q2X");
			quest2xpLabel.SetLabelText(quest2xp + " xp");
			if (quest2objective == -1)
				quest2 = QuestDestroyType.Nothing;

			quest3 = (QuestMiscType) PlayerPrefs.GetInt("Q3");
			quest3xp = PlayerPrefs.GetInt ("Q3X");
			quest3xpLabel.SetLabelText(quest3xp + " xp");
			// Coin quests keep an int objective and every other misc type a float one; each branch
			// sets the other objective field to -1.
			if (quest3 == QuestMiscType.CollectCoinsG || quest3 == QuestMiscType.CollectCoinsT) {
				quest3objectiveCoins = PlayerPrefs.GetInt ("Q3O", -1);
				quest3objectiveF = -1f;
				if (quest3objectiveCoins == -1)
					quest3 = QuestMiscType.Nothing;
			} else {
				// This is integer, but managed as a float
				quest3objectiveCoins = -1;
				// Read as an int and widened to float; the comparison with -1 stays exact because
				// small integers convert without loss.
				float questMiscObjectiveTemp = PlayerPrefs.GetInt ("Q3O", -1);
				if (questMiscObjectiveTemp == -1) {
					quest3objectiveF = -1f;
					quest3 = QuestMiscType.Nothing;
				} else {
					quest3objectiveF = questMiscObjectiveTemp;
				}
			}

			// UpdateQuests runs before UpdateQuestLabels so that, if all three slots were empty
			// and a new set was assigned, the labels show the newly stored titles.
			UpdateQuests();
			UpdateQuestLabels();

			// If a misc quest was completed on previous run, do not recover the same quest
			if (PlayerPrefs.GetInt ("Q3TC") == 1) {
				PlayerPrefs.DeleteKey("Q3TC");
				PlayerPrefs.Save();
				ClearQuestMisc();
			}
		} else {
			// Quests GUI
			quest1anim.Hide();
			quest2anim.Hide();
			quest3anim.Hide();
			questXp.Hide();
			tutorialAdviceLabel.SetActive(true);
		}
	}

	/// <summary>
	/// Initializes all quests.
	/// </summary>
	public void InitQuests ()
	{
		// Rolls all three slots unconditionally, unlike UpdateQuests, which does so only when
		// every slot is empty.
		AssignQuestRun();
		AssignQuestDestroy();
		AssignQuestMisc();
	}

	public void UpdateQuests ()
	{
		// The key defaults to 0 when absent, so the first call sets it to 1 and initialises
		// XpManager's values. This method writes the key but does not call PlayerPrefs.Save
		// itself.
		firstTimeQuests = PlayerPrefs.GetInt ("firstTimeQuests", 0) == 0;
		if (firstTimeQuests) {
			PlayerPrefs.SetInt("firstTimeQuests", 1);
			XpManager.Instance.InitXpValues();
		}
		// Quests are replaced only as a full set: one or two completed slots stay empty until the
		// third is also cleared.
		if (quest1 == QuestRunType.Nothing && quest2 == QuestDestroyType.Nothing && quest3 == QuestMiscType.Nothing) {
			resetQuestGUI = true;
			AssignQuestRun();
			AssignQuestDestroy();
			AssignQuestMisc();
		}
	}

	public void UpdateQuestLabels ()
	{
		// Titles are read back from PlayerPrefs rather than rebuilt. A cleared slot still shows
		// its last title, because the Clear methods leave Q1T, Q2T and Q3T in place.
		string quest1Title = PlayerPrefs.GetString ("Q1T", string.Empty);
		quest1Label.SetLabelText(quest1Title);
		string quest2Title = PlayerPrefs.GetString ("Q2T", string.Empty);
		quest2Label.SetLabelText(quest2Title);
		string quest3Title = PlayerPrefs.GetString ("Q3T", string.Empty);
		quest3Label.SetLabelText(quest3Title);
	}

	/// <summary>
	/// Adds info to a Run quest if it is a total
	/// </summary>
	/// <param name="forceAdd"> force to add info, needed for tutorial</param>
	public void AddQuestRunLabelTotalCount (int current, int total, bool forceAdd = false)
	{
		// A total of -1 means no objective, and nothing is added. Otherwise the stored title is
		// reloaded first, so repeated calls replace the progress suffix instead of piling it up;
		// current 120 and total 700 give "Run a total of 700 meters (120/700)".
		if (total != -1 && (IsQuestRunTotal() || forceAdd)) {
			string quest1Title = PlayerPrefs.GetString ("Q1T", string.Empty); // DONT'T TOUCH THIS VARIABLE'S VALUE EVER, oldTitle
			quest1Label.SetLabelText(quest1Title);	// resetLabel
			quest1Label.AddLabelText(" (" + current + "/" + total + ")");
		}
	}

	/// <summary>
	/// Adds info to a Destroy quest if it is a total
	/// </summary>
	/// <param name="forceAdd"> force to add info, needed for tutorial</param>
	public void AddQuestDestroyLabelTotalCount (int current, int total, bool forceAdd = false)
	{
		// Same reload-then-append pattern for slot 2. Only the odd, total destroy types qualify
		// unless forceAdd is set.
		if (total != -1 && (IsQuestDestroyTotal() || forceAdd)) {
			string quest2Title = PlayerPrefs.GetString ("Q2T", string.Empty); // DONT'T TOUCH THIS VARIABLE'S VALUE EVER, oldTitle
			quest2Label.SetLabelText(quest2Title);	// resetLabel
			quest2Label.AddLabelText(" (" + current + "/" + total + ")");
		}
	}

	/// <summary>
	/// Adds info to a CollectCoins quest if it is a total
	/// </summary>
	/// <param name="forceAdd"> force to add info, needed for tutorial</param>
	public void AddQuestCoinsLabelTotalCount (int current, int total, bool forceAdd = false)
	{
		// Only CollectCoinsT gets a running count here; CollectCoinsG shows its title alone unless
		// forceAdd is set.
		if (total != -1 && (quest3 == QuestMiscType.CollectCoinsT || forceAdd)) {
			string quest3Title = PlayerPrefs.GetString ("Q3T", string.Empty); // DONT'T TOUCH THIS VARIABLE'S VALUE EVER, oldTitle
			quest3Label.SetLabelText(quest3Title);	// resetLabel
			quest3Label.AddLabelText(" (" + current + "/" + total + ")");
		}
	}

	public void AssignQuestRun ()
	{
		// Random.Range with int arguments excludes the upper bound, so with End = 3 the result is
		// 1 or 2, never Nothing or End.
		quest1 = (QuestRunType) Random.Range((int) (QuestRunType.Nothing + 1), runQuestsLength);	// first one excludes Quest Nothing, last one excludes the "End"

		// Global function for Quest.RunMeters
		if (IsQuestRunTotal()) {
			// The objective scales with XpManager's relative level. At level 1 a total quest asks
			// for 700 meters, and a single-run quest for 300 (65.306 + 234.69 = 299.996, rounded).
			quest1objective = RunMetersTFunction(XpManager.Instance.GetCurrentRelativeLevel());
		} else {
			quest1objective = RunMetersGFunction(XpManager.Instance.GetCurrentRelativeLevel());
		}

		// The xp reward is fetched separately for each slot from XpManager and stored so
		// RecoverQuests can restore the label.
		quest1xp = XpManager.Instance.GetXpForQuest();
		quest1xpLabel.SetLabelText(quest1xp + " xp");

		// The progress counter for this slot starts over at 0 with each new run quest.
		PlayerPrefs.SetInt("QDistance", 0);
		PlayerPrefs.SetInt("Q1", (int) quest1);
		PlayerPrefs.SetInt("Q1O", quest1objective);
		PlayerPrefs.SetInt("Q1X", quest1xp);
		// The title wording follows the total or single-run split, and this stored string is what
		// UpdateQuestLabels and the count methods display later.
		string questTitle = string.Empty;
		if (IsQuestRunTotal()) {
			questTitle = "Run a total of " + quest1objective + " meters";
			PlayerPrefs.SetString ("Q1T", questTitle);
		} else {
			questTitle = "Reach " + quest1objective + " meters in a single run";
			PlayerPrefs.SetString("Q1T", questTitle);
		}

		PlayerPrefs.Save ();
	}
	
	public void AssignQuestDestroy ()
	{
		// Picks 1 to 8, and that one draw sets both the obstacle group and the mode. For example,
		// 5 (DestroyDartboardsT) maps to group 2 and, being odd, uses the total formula.
		quest2 = (QuestDestroyType) Random.Range((int) (QuestDestroyType.Nothing + 1), destroyQuestsLength);	// first one excludes Quest Nothing, last one excludes the "End"

		// Global function for Quest.Destroy
		string questTitle = string.Empty;
		// Logs and dartboards share one pair of formulas and differ only in wording. The title
		// fragment goes after the count, e.g. "Destroy a total of 8 of any kind of breakable
		// obstacle" at level 1.
		switch (GetQuestDestroyObstacleType()) {
			case -1:	// Destroy any obstacle
				if (IsQuestDestroyTotal()) {
					quest2objective = DestroyAnyTFunction(XpManager.Instance.GetCurrentRelativeLevel());
				} else {
					quest2objective = DestroyAnyGFunction(XpManager.Instance.GetCurrentRelativeLevel());
				}
				questTitle = " of any kind of breakable obstacle";
				break;
			case 0:	// Lockers
				if (IsQuestDestroyTotal()) {
					quest2objective = DestroyLockersTFunction(XpManager.Instance.GetCurrentRelativeLevel());
				} else {
					quest2objective = DestroyLockersGFunction(XpManager.Instance.GetCurrentRelativeLevel());
				}
				questTitle = " lockers";
				break;
			case 1:	// Logs
				if (IsQuestDestroyTotal()) {
					quest2objective = DestroyDartboardsLogsTFunction(XpManager.Instance.GetCurrentRelativeLevel());
				} else {
					quest2objective = DestroyDartboardsLogsGFunction(XpManager.Instance.GetCurrentRelativeLevel());
				}
				questTitle = " logs";
				break;
			case 2:	// Dartboards
				if (IsQuestDestroyTotal()) {
					quest2objective = DestroyDartboardsLogsTFunction(XpManager.Instance.GetCurrentRelativeLevel());
				} else {
					quest2objective = DestroyDartboardsLogsGFunction(XpManager.Instance.GetCurrentRelativeLevel());
				}
				questTitle = " dartboards";
				break;
		}

		quest2xp = XpManager.Instance.GetXpForQuest();
		quest2xpLabel.SetLabelText(quest2xp + " xp");

		// Resets this slot's progress counter before saving the new type, objective, xp and title.
		PlayerPrefs.SetInt("QDestroy", 0);
		PlayerPrefs.SetInt("Q2", (int) quest2);
		PlayerPrefs.SetInt("Q2O", quest2objective);
		PlayerPrefs.SetInt("Q2X", quest2xp);
		if (IsQuestDestroyTotal()) {
			questTitle = "Destroy a total of " + quest2objective + questTitle;
			PlayerPrefs.SetString("Q2T", questTitle);
		} else {
			questTitle = "Destroy " + quest2objective + questTitle + " in a single run";
			PlayerPrefs.SetString("Q2T", questTitle);
		}

		PlayerPrefs.Save();
	}

	public void AssignQuestMisc ()
	{
		// Picks 1 to 7, from KeepLaneSecsG through TradeCoins.
		quest3 = (QuestMiscType) Random.Range((int) (QuestMiscType.Nothing + 1), miscQuestsLength);	// first one excludes Quest Nothing, last one excludes the "End"

		PlayerPrefs.SetInt("Q3", (int) quest3);

		// Global function for Quest.
		quest3xp = XpManager.Instance.GetXpForQuest();
		quest3xpLabel.SetLabelText(quest3xp + " xp");
		PlayerPrefs.SetInt("Q3X", quest3xp);
		string questTitle = string.Empty;
		// Coin quests reset QCoins and set the float objective to -1. At level 1 the single-run
		// goal is 15 cards and the total goal is 40.
		if (quest3 == QuestMiscType.CollectCoinsG) {
			quest3objectiveCoins = CollectCoinsGFunction(XpManager.Instance.GetCurrentRelativeLevel());
			PlayerPrefs.SetInt("QCoins", 0);
			PlayerPrefs.SetInt("Q3O", quest3objectiveCoins);
			quest3objectiveF = -1f;
			questTitle = "Collect " + quest3objectiveCoins + " trading cards in a single run";
			PlayerPrefs.SetString("Q3T", questTitle);
		} else if (quest3 == QuestMiscType.CollectCoinsT) {
			quest3objectiveCoins = CollectCoinsTFunction(XpManager.Instance.GetCurrentRelativeLevel());
			PlayerPrefs.SetInt("QCoins", 0);
			PlayerPrefs.SetInt("Q3O", quest3objectiveCoins);
			quest3objectiveF = -1f;
			questTitle = "Collect a total of " + quest3objectiveCoins + " trading cards";
			PlayerPrefs.SetString ("Q3T", questTitle);
		} else {
			quest3objectiveCoins = -1;
			// Timed quests store their seconds as an int in Q3O and copy them into
			// quest3objectiveF. At level 1, keep-lane gives 6 seconds and ninja or cowboy gives
			// 10.
			if (quest3 == QuestMiscType.KeepLaneSecsG) {
				int questMiscObjective = KeepLaneGFunction(XpManager.Instance.GetCurrentRelativeLevel());
				quest3objectiveF = questMiscObjective;
				PlayerPrefs.SetInt("Q3O", questMiscObjective);
				questTitle = "Stay in the same lane for " + questMiscObjective + " seconds";
				PlayerPrefs.SetString ("Q3T", questTitle);
			} else if (quest3 == QuestMiscType.BeNinjaSecsG) {
				int questMiscObjective = BeCowboyNinjaGFunction(XpManager.Instance.GetCurrentRelativeLevel());
				quest3objectiveF = questMiscObjective;
				PlayerPrefs.SetInt("Q3O", questMiscObjective);
				questTitle = "Be a ninja for " + questMiscObjective + " seconds in a single run";
				PlayerPrefs.SetString ("Q3T", questTitle);
			} else if (quest3 == QuestMiscType.BeCowboySecsG) {
				int questMiscObjective = BeCowboyNinjaGFunction(XpManager.Instance.GetCurrentRelativeLevel());
				quest3objectiveF = questMiscObjective;
				PlayerPrefs.SetInt("Q3O", questMiscObjective);
				questTitle = "Be a cowboy for " + questMiscObjective + " seconds in a single run";
				PlayerPrefs.SetString ("Q3T", questTitle);
			} else if (quest3 == QuestMiscType.FindTreasureG) {
				PlayerPrefs.SetInt("Q3O", 1);
				questTitle = "Find a treasure!";
				PlayerPrefs.SetString ("Q3T", questTitle);
			} else if (quest3 == QuestMiscType.TradeCoins) {
				PlayerPrefs.SetInt("Q3O", 1);
				questTitle = "Trade your cards for something in the store";
				PlayerPrefs.SetString ("Q3T", questTitle);
			}
		}
		PlayerPrefs.Save();
	}

	public void ClearQuestRun ()
	{
		// Emptying the slot and setting the this-run flag lets UpdateQuestGUI play the stamp.
		// Deleting Q1 and Q1O makes RecoverQuests restore the slot as Nothing, and XpManager
		// receives the reward at once.
		quest1 = QuestRunType.Nothing;
		quest1CompleteThisRun = true;
		PlayerPrefs.DeleteKey("QDistance");
		PlayerPrefs.DeleteKey("Q1");
		PlayerPrefs.DeleteKey("Q1O");
		XpManager.Instance.GainXpData(quest1xp);
	}

	public void ClearQuestDestroy ()
	{
		quest2 = QuestDestroyType.Nothing;
		quest2CompleteThisRun = true;
		PlayerPrefs.DeleteKey("QDestroy");
		PlayerPrefs.DeleteKey("Q2");
		PlayerPrefs.DeleteKey("Q2O");
		XpManager.Instance.GainXpData(quest2xp);
	}

	public void ClearQuestMisc ()
	{
		quest3 = QuestMiscType.Nothing;
		quest3CompleteThisRun = true;
		// Also deletes QCoins, the coin progress counter; no counter key is deleted for timed or
		// one-off quests.
		PlayerPrefs.DeleteKey("Q3");
		PlayerPrefs.DeleteKey("QCoins");
		PlayerPrefs.DeleteKey("Q3O");
		XpManager.Instance.GainXpData(quest3xp);
	}

	public bool IsQuestRunTotal ()
	{
		if (quest1 == QuestRunType.RunMetersT)
			return true;
		return false;
	}

	public int GetQuestRunObjective ()
	{
		if (quest1 == QuestRunType.Nothing)
			return -1;
		else
			return quest1objective;
	}

	public bool IsQuestDestroyTotal ()
	{
		// The odd values 1, 3, 5 and 7 are the T types; Nothing (0) and the even G types return
		// false.
		int questTypeInt = (int) quest2;
		if (questTypeInt > 0 && (questTypeInt % 2) != 0)
			return true;
		return false;
	}

	public int GetQuestDestroyObjective ()
	{
		// Returns -1 once the slot is empty, even though quest2objective keeps its last value.
		if (quest2 == QuestDestroyType.Nothing)
			return -1;
		else
			return quest2objective;
	}

	/// <summary>
	/// -1 Any obstacle. 0 Locker. 1 Log. 2 Dartboard
	/// </summary>
	/// <returns>The quest destroy obstacle type.</returns>
	public int GetQuestDestroyObstacleType ()
	{
		// Maps the enum pairs to obstacle codes: 1–2 any, 3–4 lockers (0), 5–6 dartboards (2), 7–8
		// logs (1). Nothing (0) and End (9) also give -1.
		int questInt = (int) quest2;
		if (questInt <= 2) {	// DestroyAny
			return -1;
		} else if (questInt <= 4) {	// Lockers
			return 0;
		} else if (questInt <= 6) {	// Dartboard
			return 2;
		} else if (questInt <= 8) {	// Logs
			return 1;
		} else {
			return -1;
		}
	}

	public bool IsQuestMiscCoinsTotal ()
	{
		return quest3 == QuestMiscType.CollectCoinsT;
	}

	public QuestMiscType GetMiscQuest ()
	{
		return quest3;
	}

	/// <summary>
	/// -1 whenever the current misc quest is not a coin quest, e.g. for keep-lane.
	/// </summary>
	public int GetQuestMiscObjectiveCoins ()
	{
		return quest3objectiveCoins;
	}

	/// <summary>
	/// -1 for coin quests and after RecoverQuests finds no stored objective.
	/// </summary>
	public float GetQuestMiscObjectiveF ()
	{
		return quest3objectiveF;
	}

	public bool IsQuestRunAccomplished ()
	{
		// A slot counts as accomplished exactly when it is empty, whether it was cleared this run
		// or recovered with no objective.
		return quest1 == QuestRunType.Nothing;
	}

	public bool IsQuestDestroyAccomplished ()
	{
		return quest2 == QuestDestroyType.Nothing;
	}

	public bool IsQuestMiscAccomplished ()
	{
		return quest3 == QuestMiscType.Nothing;
	}

	public void UpdateQuestGUI ()
	{
		// Does nothing while the tutorial runs.
		if (!PathGenerator.Instance.IsTutorialActive()) {
			bool quest1Complete = false;
			bool quest2Complete = false;
			bool quest3Complete = false;

			// A slot emptied in an earlier run shows its stamp at once. One emptied this run is
			// queued for the animated stamp below, and its flag is cleared so the next call treats
			// it as old.
			if (quest1 == QuestRunType.Nothing) {
				if (!quest1CompleteThisRun) {
					quest1Stamp.StopAndShow();
				} else {
					quest1Complete = true;
					quest1CompleteThisRun = false;
				}
			}
			if (quest2 == QuestDestroyType.Nothing) {
				if (!quest2CompleteThisRun) {
					quest2Stamp.StopAndShow();
				} else {
					quest2Complete = true;
					quest2CompleteThisRun = false;
				}
			}
			if (quest3 == QuestMiscType.Nothing) {
				if (!quest3CompleteThisRun) {
					quest3Stamp.StopAndShow();
				} else {
					quest3Complete = true;
					quest3CompleteThisRun = false;
				}
			}

			// Manage XP and Progression Bar
			float startDelay = 1f;
			// Each quest completed this run delays the xp gain by 0.5 s; two completions give
			// GainXpGUI(2.0).
			float singleDelay = 0.5f;
			if (quest1Complete)
				startDelay += singleDelay;
			if (quest2Complete)
				startDelay += singleDelay;
			if (quest3Complete)
				startDelay += singleDelay;
			XpManager.Instance.GainXpGUI(startDelay);

			// Manage Quests
			UpdateQuests();
			
			// True only if the UpdateQuests call just above rolled a new set, which happens only
			// when all three slots are empty.
			if (resetQuestGUI) {
				resetQuestGUI = false;
				if (!firstTimeQuests) {
					// Panels exit 0.5 s apart. CoTitles swaps the labels and resets the stamps at
					// startDelay + 1, before the first new panel enters at startDelay + 1.8; the
					// rest follow 0.5 s apart.
					StartCoroutine(CoTitles(startDelay));
					quest1anim.PlayExit(startDelay, true);
					quest2anim.PlayExit(startDelay + 0.5f, true);
					quest3anim.PlayExit(startDelay + 1f, true);
					quest1anim.PlayEnter(startDelay + 1.8f, true);
					quest2anim.PlayEnter(startDelay + 2.3f, true);
					quest3anim.PlayEnter(startDelay + 2.8f, true);
				} else {
					// With firstTimeQuests set, the GUI hidden by RecoverQuests' tutorial branch
					// is shown directly with fresh labels and reset stamps, the advice label is
					// hidden, and the panels play their hidden-enter animation.
					firstTimeQuests = false;
					UpdateQuestLabels();
					quest1anim.Show();
					quest2anim.Show();
					quest3anim.Show();
					questXp.Show();
					XpManager.Instance.DeactivateFullscreenButton();
					quest1Stamp.ResetAndHide();	
					quest2Stamp.ResetAndHide();	
					quest3Stamp.ResetAndHide();	
					tutorialAdviceLabel.SetActive(false);
					quest1anim.PlayEnterHidden(startDelay, true);
					quest2anim.PlayEnterHidden(startDelay + 0.5f, true);
					quest3anim.PlayEnterHidden(startDelay + 1f, true);
				}
			}
			// Stamps start at 1 s regardless of the swap, and the delay grows by 0.5 s only for
			// stamped slots; if only quests 2 and 3 completed, they stamp at 1.0 s and 1.5 s.
			startDelay = 1f;
			if (quest1Complete) {
				quest1Stamp.PlayStamp(startDelay, true);
				startDelay += singleDelay;
			}
			if (quest2Complete) {
				quest2Stamp.PlayStamp(startDelay, true);
				startDelay += singleDelay;
			}
			if (quest3Complete) {
				quest3Stamp.PlayStamp(startDelay, true);
				startDelay += singleDelay;
			}
		}
	}

	private IEnumerator CoTitles (float baseDelay)
	{
		// Waits one second past the xp delay, so the labels refresh and the stamps reset after the
		// first exit animations have started.
		yield return new WaitForSeconds(baseDelay + 1f);
		UpdateQuestLabels();
		quest1Stamp.ResetAndHide();
		quest2Stamp.ResetAndHide();
		quest3Stamp.ResetAndHide();
	}

	/// <summary>
	/// Run Meters quest -> Growth
	/// </summary>
	/// <param name="currentLevel">Current level.</param>
	private int RunMetersGFunction (int currentLevel)
	{
		// Every growth formula is a*level+b rounded to the nearest int. Here level 0 gives 235
		// meters, and each level adds about 65.
		float a = 65.306f;
		float b = 234.69f;
		return Mathf.RoundToInt(a * currentLevel + b);
	}

	/// <summary>
	/// Run Meters quest -> total Growth
	/// </summary>
	/// <param name="currentLevel">Current level.</param>
	private int RunMetersTFunction (int currentLevel)
	{
		// Level 0 gives 408 meters, and level 1 gives exactly 700.
		float a = 291.84f;
		float b = 408.16f;
		return Mathf.RoundToInt(a * currentLevel + b);
	}

	/// <summary>
	/// Destroy Any Off quest -> Growth
	/// </summary>
	/// <param name="currentLevel">Current level.</param>
	private int DestroyAnyGFunction (int currentLevel)
	{
		// Level 1 gives 3 obstacles; level 0 rounds 2.1429 to 2.
		float a = 0.8571f;
		float b = 2.1429f;
		return Mathf.RoundToInt(a * currentLevel + b);
	}

	/// <summary>
	/// Destroy Any Off quest -> total Growth
	/// </summary>
	/// <param name="currentLevel">Current level.</param>
	private int DestroyAnyTFunction (int currentLevel)
	{
		// Level 1 gives 8 obstacles.
		float a = 2.898f;
		float b = 5.102f;
		return Mathf.RoundToInt(a * currentLevel + b);
	}

	/// <summary>
	/// Destroy Lockers quest -> Growth
	/// </summary>
	/// <param name="currentLevel">Current level.</param>
	private int DestroyLockersGFunction (int currentLevel)
	{
		// Level 1 gives 2 lockers.
		float a = 0.5714f;
		float b = 1.4286f;
		return Mathf.RoundToInt(a * currentLevel + b);
	}

	/// <summary>
	/// Destroy Lockers quest -> total Growth
	/// </summary>
	/// <param name="currentLevel">Current level.</param>
	private int DestroyLockersTFunction (int currentLevel)
	{
		// Level 1 gives 6 lockers.
		float a = 1.9184f;
		float b = 4.0816f;
		return Mathf.RoundToInt(a * currentLevel + b);
	}

	/// <summary>
	/// Destroy Logs of Dartboards quest -> Growth
	/// </summary>
	/// <param name="currentLevel">Current level.</param>
	private int DestroyDartboardsLogsGFunction (int currentLevel)
	{
		// Levels 0 to 3 all give 1 (level 3: 1.449, rounded); level 4 reaches 1.6735, which rounds
		// to 2.
		float a = 0.2245f;
		float b = 0.7755f;
		return Mathf.RoundToInt(a * currentLevel + b);
	}

	/// <summary>
	/// Destroy Logs of Dartboards quest -> total Growth
	/// </summary>
	/// <param name="currentLevel">Current level.</param>
	private int DestroyDartboardsLogsTFunction (int currentLevel)
	{
		// Level 1 gives 3 logs or dartboards.
		float a = 0.9592f;
		float b = 2.0408f;
		return Mathf.RoundToInt(a * currentLevel + b);
	}

	/// <summary>
	/// Collect Coins quest -> Growth
	/// </summary>
	/// <param name="currentLevel">Current level.</param>
	private int CollectCoinsGFunction (int currentLevel)
	{
		// Level 1 gives 15 cards.
		float a = 5.8163f;
		float b = 9.1837f;
		return Mathf.RoundToInt(a * currentLevel + b);
	}

	/// <summary>
	/// Collect Coins quest -> total Growth
	/// </summary>
	/// <param name="currentLevel">Current level.</param>
	private int CollectCoinsTFunction (int currentLevel)
	{
		// Level 1 gives 40 cards.
		float a = 19.592f;
		float b = 20.408f;
		return Mathf.RoundToInt(a * currentLevel + b);
	}

	/// <summary>
	/// Keep Lane quest -> Growth
	/// </summary>
	/// <param name="currentLevel">Current level.</param>
	private int KeepLaneGFunction (int currentLevel)
	{
		// Level 1 gives 6 seconds.
		float a = 1.102f;
		float b = 4.898f;
		return Mathf.RoundToInt(a * currentLevel + b);
	}

	/// <summary>
	/// Be Cowboy or Ninja quest -> Growth
	/// </summary>
	/// <param name="currentLevel">Current level.</param>
	private int BeCowboyNinjaGFunction (int currentLevel)
	{
		// Shared by the ninja and cowboy quests; level 1 gives 10 seconds.
		float a = 1.6327f;
		float b = 8.3673f;
		return Mathf.RoundToInt(a * currentLevel + b);
	}
}
