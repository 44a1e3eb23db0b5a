// Builds the main menu scene: the saved-items and audio managers, the menu panel that fades in
// (StartingAlpha) with its four buttons, the credits panel (off), the quit prompt (off) with its
// yes animation, the back-key handler (InputMenu), the paper sheet that leads to the store
// (StoreSceneLauncher, off) and the ninja's skin materials (SkinPickerMainMenu).
using UnityEngine;

public static class MainMenuScene
{
	public static void Build()
	{
		// First, so that their Awake and Start come before the others' Start.
		SceneKit.Add<ValuableItemsManager>("ValuableItemsManager");
		AudioEnabledManager audio = SceneKit.Add<AudioEnabledManager>("AudioEnabledManager");

		// The menu panel: invisible on its first frame, then faded in by its tween.
		GameObject ui = SceneKit.Make("MainMenuUI");
		UIPanel panel = ui.AddComponent<UIPanel>();
		ui.AddComponent<StartingAlpha>().panel = panel;
		TweenAlpha fadeIn = ui.AddComponent<TweenAlpha>();
		fadeIn.from = 0f;
		fadeIn.to = 1f;
		fadeIn.duration = 0.5f;

		// Play's target is its LaunchGameSceneNoLoading, Options' its LaunchOptionsSceneNoLoading.
		ButtonFunctions play = Button("ButtonPlay", ui);
		ButtonFunctions store = Button("ButtonStore", ui);
		ButtonFunctions options = Button("ButtonOptions", ui);
		ButtonFunctions creditsButton = Button("ButtonCredits", ui);

		// Credits: closed at start. Its ButtonFunctions is the credits button's target
		// (ActivateInScene); each opening starts on the first page.
		GameObject credits = SceneKit.Make("Credits", ui, false);
		credits.AddComponent<ButtonFunctions>();
		GameObject page1 = SceneKit.Label("CreditsPage1", credits, "Credits").gameObject;
		GameObject page2 = SceneKit.Label("CreditsPage2", credits, "Thanks").gameObject;
		page2.SetActive(false);
		// The target for turning to the second page (ActivateInScene).
		page2.AddComponent<ButtonFunctions>();
		ButtonFunctions closeCredits = Button("ButtonCloseCredits", credits);
		credits.AddComponent<ChildrenActivator>().children = new GameObject[] { page1, closeCredits.gameObject };
		credits.AddComponent<AutoDeactivate>().autoDeactivateWhat = new GameObject[] { page2 };

		// The dark sheet shown behind the quit prompt.
		GameObject rootSprite = SceneKit.Make("RootSprite", ui, false);
		rootSprite.AddComponent<UISprite>().spriteName = "RootSprite";
		ButtonFunctions bfRoot = rootSprite.AddComponent<ButtonFunctions>();

		// The quit prompt; its yes button's animation stays off until the quit.
		PromptAnim promptQuit = SceneKit.Prompt("PromptQuit", ui);
		ButtonFunctions yes = Button("ButtonQuitYes", promptQuit.gameObject);
		Animation yesAnim = SceneKit.Clips(yes.gameObject, 0.3f, "QuitYes");
		yesAnim.enabled = false;
		Button("ButtonQuitNo", promptQuit.gameObject);

		MainMenuStart menuStart = SceneKit.Add<MainMenuStart>("MainMenuStart");
		menuStart.creditsGO = credits;

		InputMenu input = SceneKit.Add<InputMenu>("InputMenu");
		input.promptQuit = promptQuit.gameObject;
		input.promptAnim = promptQuit;
		input.bfButtonMenu1 = play;
		input.bfButtonMenu2 = store;
		input.bfButtonMenu3 = options;
		input.bfButtonMenu4 = creditsButton;
		input.rootSprite = rootSprite;
		input.bfRoot = bfRoot;
		input.yesAnim = yesAnim;
		input.creditsGO = credits;
		input.mainMenuSart = menuStart;
		// The first (the credits' close button) only turns off; the menu buttons come back after
		// their time.
		input.bAutoDisablers = new ButtonAutoDisabler[]
		{
			closeCredits.GetComponent<ButtonAutoDisabler>(),
			play.GetComponent<ButtonAutoDisabler>(),
			store.GetComponent<ButtonAutoDisabler>(),
			options.GetComponent<ButtonAutoDisabler>(),
			creditsButton.GetComponent<ButtonAutoDisabler>(),
		};

		// The paper sheet that rips towards the store: off until StoreScenePending, and its own
		// prompt animation.
		PromptAnim sheet = SceneKit.Prompt("StoreSceneLauncher", ui);
		StoreSceneLauncher launcher = sheet.gameObject.AddComponent<StoreSceneLauncher>();
		launcher.bf = store;
		launcher.menuStart = menuStart;
		launcher.sheetPromptAnim = sheet;
		menuStart.storeSceneLauncher = launcher;

		SkinPickerMainMenu skins = SceneKit.Add<SkinPickerMainMenu>("SkinPickerMainMenu");
		skins.SallyNinja1 = SceneKit.Material("SALLY_Ninja1");
		skins.SallyNinja2 = SceneKit.Material("SALLY_Ninja2");
		skins.sn1 = SceneKit.Texture("SALLY_Ninja1_1");
		skins.sn2 = SceneKit.Texture("SALLY_Ninja1_2");

		audio.buttonSounds = SceneKit.ButtonSounds.ToArray();
	}

	/// <summary>
	/// A menu button whose collider ButtonAutoDisabler can turn off.
	/// </summary>
	static ButtonFunctions Button(string name, GameObject parent)
	{
		ButtonFunctions bf = SceneKit.Button(name, parent);
		bf.gameObject.AddComponent<ButtonAutoDisabler>();
		return bf;
	}
}
