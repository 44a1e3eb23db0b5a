/*
 * Exercises the main menu, options and store scenes through TestHost commands, then checks active
 * objects, collider states, animation states, scene changes, captured audio lines and the saved
 * PlayerPrefs file. Prefs are either preset at Start as tab-separated key, type and value strings,
 * or saved through ValuableItemsManager and read back by loading a scene again. Some tests move on
 * to the game scene to see that choices made in the menus carry over.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu (InputMenu, SkinPickerMainMenu, StoreSceneLauncher), the options screen
/// (OptionsControl, AudioEnabledManager, SkinPickerOptions, InputSoftkeysOptions), the game
/// scene's SkinPicker, and the small helpers where the scenes use them.
/// </summary>
public class MenuTests
{
	/// <summary>
	/// The four main menu buttons that are switched on and off together while a panel or prompt
	/// covers the menu.
	/// </summary>
	static readonly string[] MenuButtons = { "ButtonPlay", "ButtonStore", "ButtonOptions", "ButtonCredits" };

	static ValuableItemsManager Vim
	{
		get { return ValuableItemsManager.Instance; }
	}

	/// <summary>
	/// Every listed button must have its collider in the given state.
	/// </summary>
	static void AssertMenuButtonsOn(bool on)
	{
		foreach (string button in MenuButtons)
		{
			Assert.Equal(on, TestHost.ColliderOn(button));
		}
	}

	/// <summary>
	/// A skin is identified by the name of its material's main texture.
	/// </summary>
	static string Texture(Material material)
	{
		return material.mainTexture.name;
	}

	static string SavedFile()
	{
		// Reads the prefs file named by PLAYERPREFS_FILE, to check what was written out rather
		// than the in-memory value.
		return File.ReadAllText(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"));
	}

	[Fact]
	public void BackKeyClosesTheCreditsThenAsksAndQuits()
	{
		TestHost.Start("MainMenuScene");
		TestHost.Run("send Credits ActivateInScene");
		// One escape closes the credits, playing one button sound and one page flip, and disables
		// the menu buttons.
		string output = TestHost.Capture("key escape");
		Assert.False(TestHost.Active("Credits"));
		Assert.False(TestHost.ColliderOn("ButtonCloseCredits"));
		AssertMenuButtonsOn(false);
		Assert.Equal(1, TestHost.Count(output, "audio: Play Button"));
		Assert.Equal(1, TestHost.Count(output, "audio: Play PageFlip"));
		TestHost.Run("wait 2.1");
		// About 2 s later the menu buttons are enabled again.
		AssertMenuButtonsOn(true);

		TestHost.Run("key escape");
		Assert.True(TestHost.Active("PromptQuit"));
		Assert.True(TestHost.Active("RootSprite"));
		// The quit prompt tints the root sprite's red to 0.25.
		Assert.Equal(0.25f, TestHost.Find("RootSprite").GetComponent<UISprite>().color.r);
		AssertMenuButtonsOn(false);

		// The yes button plays for 0.3 s, then the game quits.
		output = TestHost.Capture("wait 0.5", "key escape", "wait 0.2");
		Assert.Equal(1, TestHost.Count(output, "audio: Play Button"));
		Animation yes = TestHost.Find("ButtonQuitYes").GetComponent<Animation>();
		// 0.2 s after the escape, the yes animation is still playing and past 0.1 s.
		Assert.True(yes.IsPlaying("QuitYes") && yes["QuitYes"].time > 0.1f);
		Assert.False(EngineHost.QuitRequested);
		TestHost.Run("wait 0.2");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void WithSoundsOffTheMenuPlaysNothing()
	{
		TestHost.Start("MainMenuScene", "audioFxEnabled\tint\t0");
		// With effects off the buttons' UIPlaySound is disabled, so no audio line appears even
		// though the quit still goes through.
		Assert.False(TestHost.Find("ButtonPlay").GetComponent<UIPlaySound>().enabled);
		// The 1.1 s wait passes the one second after closing the credits, so the next escape asks
		// to quit.
		string output = TestHost.Capture("send Credits ActivateInScene", "key escape", "wait 1.1", "key escape", "key escape", "wait 0.3");
		Assert.False(TestHost.Active("Credits"));
		Assert.True(EngineHost.QuitRequested);
		Assert.DoesNotContain("audio:", output);
	}

	[Fact]
	public void CreditsReopenOnTheirFirstPageAndCloseOnceASecond()
	{
		TestHost.Start("MainMenuScene");
		TestHost.Run("send Credits ActivateInScene");
		// The player turned to the second page (and page 1 was off).
		TestHost.Find("CreditsPage1").SetActive(false);
		TestHost.Run("send CreditsPage2 ActivateInScene");
		Assert.True(TestHost.Active("CreditsPage2"));
		TestHost.Run("key escape");
		Assert.False(TestHost.Active("Credits"));

		TestHost.Run("send Credits ActivateInScene");
		// Reopening starts on page 1 again, with the close button active and clickable.
		Assert.True(TestHost.Active("CreditsPage1"));
		Assert.False(TestHost.Active("CreditsPage2"));
		Assert.True(TestHost.Active("ButtonCloseCredits"));
		Assert.True(TestHost.ColliderOn("ButtonCloseCredits"));

		// Within a second of the last close the back key asks to quit instead.
		TestHost.Run("key escape");
		Assert.True(TestHost.Active("Credits"));
		Assert.True(TestHost.Active("PromptQuit"));
	}

	[Fact]
	public void SavedSkinsDressTheCharacters()
	{
		TestHost.Start("MainMenuScene");
		// Saved indices 2 and 1 give Ninja3 and Cowboy2 textures, the index plus one.
		Vim.SaveSkinSallyNinja(2);
		Vim.SaveSkinSallyCowboy(1);
		TestHost.Load("MainMenuScene");
		SkinPickerMainMenu menu = TestHost.Find("SkinPickerMainMenu").GetComponent<SkinPickerMainMenu>();
		Assert.Equal("SALLY_Ninja3_1", Texture(menu.SallyNinja1));
		Assert.Equal("SALLY_Ninja3_2", Texture(menu.SallyNinja2));

		TestHost.Load("GameScene");
		SkinPicker game = TestHost.Find("SkinPicker").GetComponent<SkinPicker>();
		Assert.Equal("SALLY_Cowboy2_1", Texture(game.SallyCowboy1));
		Assert.Equal("SALLY_Cowboy2_2", Texture(game.SallyCowboy2));
		Assert.Equal("SALLY_Ninja3_1", Texture(game.SallyNinja1));
		Assert.Equal("SALLY_Ninja3_2", Texture(game.SallyNinja2));

		// A save changed by hand no longer matches its checksum: the first skins.
		PlayerPrefs.SetInt("SkinSallyNinjaIndex", PlayerPrefs.GetInt("SkinSallyNinjaIndex") + 1);
		PlayerPrefs.SetInt("SkinSallyCowboyIndex", PlayerPrefs.GetInt("SkinSallyCowboyIndex") + 1);
		TestHost.Load("GameScene");
		game = TestHost.Find("SkinPicker").GetComponent<SkinPicker>();
		// Both pickers fall back to index 0, the first skins.
		Assert.Equal("SALLY_Cowboy1_1", Texture(game.SallyCowboy1));
		Assert.Equal("SALLY_Ninja1_2", Texture(game.SallyNinja2));
		TestHost.Load("MainMenuScene");
		menu = TestHost.Find("SkinPickerMainMenu").GetComponent<SkinPickerMainMenu>();
		Assert.Equal("SALLY_Ninja1_1", Texture(menu.SallyNinja1));
		Assert.Equal("SALLY_Ninja1_2", Texture(menu.SallyNinja2));
	}

	[Fact]
	public void StorePendingRipsTheSheetAndLoadsTheStore()
	{
		TestHost.Start("MainMenuScene");
		string output = TestHost.Capture("send StoreSceneLauncher StoreScenePending");
		// One rip sound plays and the sheet becomes active.
		Assert.Equal(1, TestHost.Count(output, "audio: Play PaperRipSound"));
		Assert.True(TestHost.Active("StoreSceneLauncher"));
		TestHost.Run("wait 0.6");
		Assert.Equal("MainMenuScene", EngineHost.CurrentScene);
		TestHost.Run("wait 0.1");
		// The store scene loads between 0.6 and 0.7 s after the call.
		Assert.Equal("StoreScene", EngineHost.CurrentScene);
	}

	[Fact]
	public void ComingBackFromTheStoreTheSheetPlaysBackFaster()
	{
		TestHost.Start("StoreScene");
		TestHost.Run("key escape", "wait 0.8");
		Assert.Equal("MainMenuScene", EngineHost.CurrentScene);
		// Coming back from the store shows the sheet.
		Assert.True(TestHost.Active("StoreSceneLauncher"));
		// The 0.4 s clip at 1.4 times its speed.
		TestHost.Run("wait 0.35");
		Assert.False(TestHost.Active("StoreSceneLauncher"));
	}

	[Fact]
	public void MenuButtonsLeadToTheGameAndTheOptions()
	{
		TestHost.Start("MainMenuScene", "TutorialFinished\tint\t1");
		TestHost.Run("send ButtonOptions LaunchOptionsSceneNoLoading");
		Assert.Equal("OptionsScene", EngineHost.CurrentScene);
		TestHost.Load("MainMenuScene");
		// Eight seconds cover loading and the cutscene; a player past z = 40 shows the run
		// started.
		TestHost.Run("send ButtonPlay LaunchGameSceneNoLoading", "wait 8");
		Assert.Equal("GameScene", EngineHost.CurrentScene);
		Assert.True(TestHost.Find("Player").transform.position.z > 40f);
	}

	[Fact]
	public void MenuPlaysTheThemeOnlyWithMusicOnAndMutesWhatIsOff()
	{
		// Capturing around Start catches the audio lines logged while the scene loads.
		string output = TestHost.Capture(() => TestHost.Start("MainMenuScene"));
		Assert.Equal(1, TestHost.Count(output, "audio: PlayMusic MenuTheme"));
		// With sound on, no SFX volume line with 0 is logged.
		Assert.Equal(0, TestHost.Count(output, "audio: volume SFX 0"));
		// Opened directly, not from the store: no sheet.
		Assert.False(TestHost.Active("StoreSceneLauncher"));

		output = TestHost.Capture(() => TestHost.Start("MainMenuScene", "audioFxEnabled\tint\t0", "audioMusicEnabled\tint\t0"));
		Assert.Equal(0, TestHost.Count(output, "audio: PlayMusic MenuTheme"));
		// Each disabled channel logs one volume 0 line, and the theme does not play.
		Assert.Equal(1, TestHost.Count(output, "audio: volume SFX 0"));
		Assert.Equal(1, TestHost.Count(output, "audio: volume Music 0"));
	}

	[Fact]
	public void CostumePreviewPlaysEachVariantOnce()
	{
		TestHost.Start("OptionsScene");
		string output = TestHost.Capture("send OptionsControl ChangeToCowboyCostume1");
		Assert.True(TestHost.Active("SallyCowboy"));
		Assert.False(TestHost.Active("SallyNinja"));
		Assert.True(TestHost.Active("CostumeCowboyFX(Clone)"));
		Assert.Equal(1, TestHost.Count(output, "audio: Play CostumeCowboy"));
		// The same variant again plays no sound.
		Assert.Equal(0, TestHost.Count(TestHost.Capture("send OptionsControl ChangeToCowboyCostume1"), "audio: Play CostumeCowboy"));
		// A different variant, or a switch back, plays it once more.
		Assert.Equal(1, TestHost.Count(TestHost.Capture("send OptionsControl ChangeToCowboyCostume2"), "audio: Play CostumeCowboy"));
		Assert.Equal(1, TestHost.Count(TestHost.Capture("send OptionsControl ChangeToCowboyCostume1"), "audio: Play CostumeCowboy"));

		output = TestHost.Capture("send OptionsControl ChangeToNinjaCostume3");
		Assert.True(TestHost.Active("SallyNinja"));
		Assert.False(TestHost.Active("SallyCowboy"));
		Assert.True(TestHost.Active("CostumeNinjaFX(Clone)"));
		Assert.Equal(1, TestHost.Count(output, "audio: Play CostumeNinja"));

		// ChangeCostume flips to the other character without any sound.
		output = TestHost.Capture("send OptionsControl ChangeCostume");
		Assert.True(TestHost.Active("SallyCowboy"));
		Assert.False(TestHost.Active("SallyNinja"));
		Assert.DoesNotContain("audio:", output);

		TestHost.Run("send OptionsControl AttackAnim");
		Animation cowboy = TestHost.Find("SallyCowboy").GetComponent<Animation>();
		// The cowboy plays AttackStill and the ninja Attack, each returning to Idle after 0.6 s.
		Assert.True(cowboy.IsPlaying("AttackStill"));
		TestHost.Run("wait 0.6");
		Assert.True(cowboy.IsPlaying("Idle"));
		TestHost.Run("send OptionsControl ChangeCostume", "send OptionsControl AttackAnim");
		Animation ninja = TestHost.Find("SallyNinja").GetComponent<Animation>();
		Assert.True(ninja.IsPlaying("Attack"));
		TestHost.Run("wait 0.6");
		Assert.True(ninja.IsPlaying("Idle"));
	}

	[Fact]
	public void SoundAndMusicTogglesAreSavedAndHeard()
	{
		TestHost.Start("OptionsScene");
		string output = TestHost.Capture("send OptionsControl ToggleFXEnabled");
		Assert.Equal(1, TestHost.Count(output, "audio: volume SFX 0"));
		Assert.True(TestHost.Active("TachadoFX"));
		Assert.False(TestHost.Find("ButtonFX").GetComponent<UIPlaySound>().enabled);
		// Each toggle is written to the prefs file at once, not only at exit.
		Assert.Contains("audioFxEnabled\tint\t0", SavedFile());

		output = TestHost.Capture("send OptionsControl ToggleMusicEnabled");
		Assert.Equal(1, TestHost.Count(output, "audio: volume Music 0"));
		Assert.True(TestHost.Active("TachadoMusic"));
		Assert.Contains("audioMusicEnabled\tint\t0", SavedFile());

		output = TestHost.Capture("send OptionsControl ToggleMusicEnabled", "send OptionsControl ToggleFXEnabled");
		// Turning back on restores music to 0.65 and effects to 1.
		Assert.Equal(1, TestHost.Count(output, "audio: volume Music 0.65"));
		Assert.Equal(1, TestHost.Count(output, "audio: volume SFX 1"));
		Assert.False(TestHost.Active("TachadoMusic"));
		Assert.False(TestHost.Active("TachadoFX"));
		Assert.True(TestHost.Find("ButtonMusic").GetComponent<UIPlaySound>().enabled);
		Assert.Contains("audioFxEnabled\tint\t1", SavedFile());
		Assert.Contains("audioMusicEnabled\tint\t1", SavedFile());

		// Both off again: the game scene starts silent.
		TestHost.Run("send OptionsControl ToggleMusicEnabled", "send OptionsControl ToggleFXEnabled");
		output = TestHost.Capture(() => TestHost.Load("GameScene"));
		// The game scene applies both saved off settings when it loads.
		Assert.Equal(1, TestHost.Count(output, "audio: volume SFX 0"));
		Assert.Equal(1, TestHost.Count(output, "audio: volume Music 0"));
	}

	[Fact]
	public void OptionsStartWithTheSavedSettingsOff()
	{
		string output = TestHost.Capture(() => TestHost.Start("OptionsScene", "audioFxEnabled\tint\t0", "audioMusicEnabled\tint\t0"));
		Assert.True(TestHost.Active("TachadoFX"));
		Assert.True(TestHost.Active("TachadoMusic"));
		Assert.False(TestHost.Find("ButtonFX").GetComponent<UIPlaySound>().enabled);
		// Line endings are normalised to \n before matching. The music volume goes to 0.01, the
		// theme plays, then the volume goes to 0.
		Assert.Contains("audio: volume Music 0.01\naudio: PlayMusic MenuTheme\naudio: volume Music 0", output.Replace("\r", ""));
	}

	[Fact]
	public void SkinButtonsFollowWhatIsAvailable()
	{
		TestHost.Start("OptionsScene");
		SkinPickerOptions skins = TestHost.Find("SkinPickerOptions").GetComponent<SkinPickerOptions>();
		Assert.True(TestHost.ColliderOn("ButtonCowboySkin1"));
		Assert.False(TestHost.ColliderOn("ButtonCowboySkin3"));
		Assert.False(TestHost.ColliderOn("ButtonNinjaSkin2"));
		// A locked skin's button has no collider and a non-white tint.
		Assert.NotEqual(Color.white, TestHost.Find("ButtonNinjaSkin2").GetComponent<UISprite>().color);
		TestHost.Run("send SkinPickerOptions ApplyCowboySkin3");
		// Applying the locked skin changes nothing: the texture and the saved index stay at the
		// first skin.
		Assert.Equal("SALLY_Cowboy1_1", Texture(skins.SallyCowboy1));
		int index = -1;
		Assert.True(Vim.ReadSkinSallyCowboy(ref index));
		Assert.Equal(0, index);

		Vim.SaveAvailableSkinSC3(true);
		Vim.SaveAvailableSkinSN2(true);
		// Unlocking needs a reload before the buttons reflect it.
		TestHost.Load("OptionsScene");
		skins = TestHost.Find("SkinPickerOptions").GetComponent<SkinPickerOptions>();
		Assert.True(TestHost.ColliderOn("ButtonCowboySkin3"));
		Assert.True(TestHost.ColliderOn("ButtonNinjaSkin2"));
		// Cowboy skin 2 stays locked, since only skin 3 was unlocked.
		Assert.False(TestHost.ColliderOn("ButtonCowboySkin2"));
		TestHost.Run("send SkinPickerOptions ApplyCowboySkin3", "send SkinPickerOptions ApplyNinjaSkin2");
		// Cowboy skin 3 shows the Cowboy4 textures, and ninja skin 2 shows Ninja2.
		Assert.Equal("SALLY_Cowboy4_1", Texture(skins.SallyCowboy1));
		Assert.Equal("SALLY_Ninja2_2", Texture(skins.SallyNinja2));

		// The choice is saved: the next visit starts with it.
		TestHost.Load("OptionsScene");
		skins = TestHost.Find("SkinPickerOptions").GetComponent<SkinPickerOptions>();
		Assert.Equal("SALLY_Cowboy4_2", Texture(skins.SallyCowboy2));
		Assert.Equal("SALLY_Ninja2_1", Texture(skins.SallyNinja1));

		// The game dresses the cowboy in the skin chosen.
		TestHost.Load("GameScene");
		Assert.Equal("SALLY_Cowboy4_1", Texture(TestHost.Find("SkinPicker").GetComponent<SkinPicker>().SallyCowboy1));
	}

	[Fact]
	public void BackKeyReversesTheScreenAndLoadsTheMenuOnce()
	{
		TestHost.Start("OptionsScene");
		TestHost.Run("send OptionsControl ChangeToCowboyCostume1");
		string output = TestHost.Capture("key escape");
		// Back switches to the ninja with its sound, disables the back button and runs the scene's
		// animations backwards with negative speeds.
		Assert.True(TestHost.Active("SallyNinja"));
		Assert.False(TestHost.Active("SallyCowboy"));
		Assert.Equal(1, TestHost.Count(output, "audio: Play CostumeNinja"));
		Assert.False(TestHost.ColliderOn("ButtonBack"));
		Assert.True(TestHost.Find("Sally").GetComponent<Animation>()["OptionsSally"].speed < 0f);
		Assert.True(TestHost.Find("OptionsPanel").GetComponent<Animation>()["SlideLeftClamp"].speed < 0f);
		AnimationState camera = TestHost.Find("OptionsCamera").GetComponent<Animation>()["OptionsCamera"];
		Assert.True(camera.speed < 0f);

		// A second back key does not start the way back again.
		TestHost.Run("wait 0.5", "key escape");
		// The second escape is ignored; the camera clip's time stays below 0.6.
		Assert.True(camera.time < 0.6f);
		TestHost.Run("wait 0.5");
		Assert.Equal("OptionsScene", EngineHost.CurrentScene);
		TestHost.Run("wait 0.2");
		// The menu loads between 1.0 and 1.2 s after the first escape.
		Assert.Equal("MainMenuScene", EngineHost.CurrentScene);
	}

	[Fact]
	public void MenuPanelStartsInvisible()
	{
		TestHost.Start("MainMenuScene");
		// A second load through Application.LoadLevel also starts the menu panel at alpha 0.
		Application.LoadLevel("MainMenuScene");
		Assert.Equal(0f, TestHost.Find("MainMenuUI").GetComponent<UIPanel>().alpha);
	}

	[Fact]
	public void ResultsScreenShowsTheXpPanelAfterTheTutorial()
	{
		TestHost.Start("GameScene", "TutorialFinished\tint\t1");
		// With no input after the tutorial-free start, the game over screen with the XP panel is
		// up by 40 s.
		TestHost.Run("wait 40");
		Assert.True(TestHost.Active("GameOverHUD"));
		Assert.True(TestHost.Active("XpPanel"));
	}
}
