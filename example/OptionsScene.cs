// Builds the options scene: the saved-items and audio managers, the effects manager with the two
// costume effects, the camera, Sally with her ninja (shown) and cowboy (off) models, the sliding
// panel with the sound, music, costume, skin and back buttons and their strike-through marks,
// the options controller (OptionsControl), the back-key handler (InputSoftkeysOptions) and the
// skin picker with the four shared materials (SkinPickerOptions).
using UnityEngine;

public static class OptionsScene
{
	public static void Build()
	{
		// First, so that their Awake and Start come before the others' Start.
		SceneKit.Add<ValuableItemsManager>("ValuableItemsManager");
		AudioEnabledManager audio = SceneKit.Add<AudioEnabledManager>("AudioEnabledManager");

		// Only the costume effects play here (InitFX is not called); the other effect fields stay
		// empty, which PlayFX skips.
		FXManager fx = SceneKit.Add<FXManager>("FXManager");
		fx.fxParent = SceneKit.Make("FX").transform;
		fx.costumeCowboy = SceneKit.Effect("CostumeCowboyFX");
		fx.costumeNinja = SceneKit.Effect("CostumeNinjaFX");

		GameObject cam = SceneKit.Make("OptionsCamera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Animation camAnim = SceneKit.Clips(cam, 1f, "OptionsCamera");

		GameObject sally = SceneKit.Make("Sally");
		Animation sallyAnim = SceneKit.Clips(sally, 1f, "OptionsSally");
		GameObject ninja = SceneKit.Make("SallyNinja", sally);
		GameObject cowboy = SceneKit.Make("SallyCowboy", sally, false);
		Animation animNinja = Model(ninja);
		Animation animCowboy = Model(cowboy);

		// The panel that slides in, with the buttons.
		GameObject panel = SceneKit.Make("OptionsPanel");
		Animation panelAnim = SceneKit.Clips(panel, 0.5f, "SlideLeftClamp");
		GameObject tachadoFX = SceneKit.Make("TachadoFX", SceneKit.Button("ButtonFX", panel).gameObject, false);
		GameObject tachadoMusic = SceneKit.Make("TachadoMusic", SceneKit.Button("ButtonMusic", panel).gameObject, false);
		SceneKit.Button("ButtonChangeCostume", panel);
		SceneKit.Button("ButtonAttack", panel);
		SceneKit.Button("ButtonCowboySkin1", panel);
		ButtonFunctions sc2 = SceneKit.Button("ButtonCowboySkin2", panel);
		ButtonFunctions sc3 = SceneKit.Button("ButtonCowboySkin3", panel);
		SceneKit.Button("ButtonNinjaSkin1", panel);
		ButtonFunctions sn2 = SceneKit.Button("ButtonNinjaSkin2", panel);
		ButtonFunctions sn3 = SceneKit.Button("ButtonNinjaSkin3", panel);
		ButtonFunctions back = SceneKit.Button("ButtonBack", panel);
		ButtonAutoDisabler backDisabler = back.gameObject.AddComponent<ButtonAutoDisabler>();

		OptionsControl control = SceneKit.Add<OptionsControl>("OptionsControl");
		control.cowboyPrefab = cowboy;
		control.ninjaPrefab = ninja;
		control.animNinja = animNinja;
		control.animCowboy = animCowboy;
		control.camAnim = camAnim;
		control.sallyAnim = sallyAnim;
		control.panelAnim = panelAnim;
		control.tachadoMusic = tachadoMusic;
		control.tachadoFX = tachadoFX;
		control.bf = back;

		InputSoftkeysOptions input = SceneKit.Add<InputSoftkeysOptions>("InputSoftkeysOptions");
		input.optionsControl = control;
		input.bAutoDisabler = backDisabler;

		// The default skins' textures are the scene's; the others load when their skin is available.
		SkinPickerOptions skins = SceneKit.Add<SkinPickerOptions>("SkinPickerOptions");
		skins.SallyCowboy1 = SceneKit.Material("SALLY_Cowboy1");
		skins.SallyCowboy2 = SceneKit.Material("SALLY_Cowboy2");
		skins.SallyNinja1 = SceneKit.Material("SALLY_Ninja1");
		skins.SallyNinja2 = SceneKit.Material("SALLY_Ninja2");
		skins.sc11 = SceneKit.Texture("SALLY_Cowboy1_1");
		skins.sc12 = SceneKit.Texture("SALLY_Cowboy1_2");
		skins.sn11 = SceneKit.Texture("SALLY_Ninja1_1");
		skins.sn12 = SceneKit.Texture("SALLY_Ninja1_2");
		skins.sc2 = sc2;
		skins.sc3 = sc3;
		skins.sn2 = sn2;
		skins.sn3 = sn3;

		audio.buttonSounds = SceneKit.ButtonSounds.ToArray();
	}

	/// <summary>
	/// A costume model's clips: its idle loops, its attacks play once.
	/// </summary>
	static Animation Model(GameObject model)
	{
		Animation anim = model.AddComponent<Animation>();
		anim.AddClip("Idle", 1f, true);
		return SceneKit.Clips(model, 0.5f, "Attack", "AttackStill");
	}
}
