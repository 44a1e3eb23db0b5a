/*
 * Drives a skin options screen. At start it checks each cowboy and ninja skin 2 and 3, loading the
 * textures of available ones and disabling the buttons of the others. It then applies the saved
 * selection. The public Apply methods set both materials of an outfit and save its index, but skip
 * any skin whose textures were never loaded, so null texture fields mark a skin as locked.
 */
using UnityEngine;

public class SkinPickerOptions : MonoBehaviour 
{
	public Material SallyCowboy1,SallyCowboy2,SallyNinja1,SallyNinja2;
	/// <summary>
	/// Named by outfit (sc cowboy, sn ninja), skin number and part; sc11, sc12, sn11 and sn12 are
	/// not assigned in this code, so they come from the inspector.
	/// </summary>
	public Texture sc11, sc12, sc21, sc22, sc31, sc32, sn11, sn12, sn21, sn22, sn31, sn32;
	/// <summary>
	/// Buttons for skins 2 and 3, disabled when the read reports the skin unavailable.
	/// </summary>
	public ButtonFunctions sc2,sc3,sn2,sn3;
	// Use this for initialization
	void Start () 
	{
		bool sc2t = false;
		// A failed read counts as unavailable, the same as a false result.
		bool succ2 = ValuableItemsManager.Instance.ReadAvailableSkinSC2 (ref sc2t);
		if (!succ2)
			sc2t = false;
		
		if (sc2t == true) 
		{
			sc21 = Resources.Load("Textures/Characters/SALLY_Cowboy2_1") as Texture;
			sc22 = Resources.Load("Textures/Characters/SALLY_Cowboy2_2") as Texture;
		}
		else 
		{
			sc2.DisableButton();
		}
		
		// sc2t and succ2 are reused for every check, so each check is reset to false first.
		sc2t = false;
		succ2 = ValuableItemsManager.Instance.ReadAvailableSkinSC3 (ref sc2t);
		if (!succ2)
			sc2t = false;
		
		if (sc2t == true) 
		{
			// Skin 3 uses the Cowboy4 files, matching the saved index 2 that SkinPicker maps to
			// them.
			sc31 = Resources.Load("Textures/Characters/SALLY_Cowboy4_1") as Texture;
			sc32 = Resources.Load("Textures/Characters/SALLY_Cowboy4_2") as Texture;
		}
		else 
		{
			sc3.DisableButton();
		}
		
		
		sc2t = false;
		succ2 = ValuableItemsManager.Instance.ReadAvailableSkinSN2 (ref sc2t);
		if (!succ2)
			sc2t = false;
		
		if (sc2t == true) 
		{
			sn21 = Resources.Load("Textures/Characters/SALLY_Ninja2_1") as Texture;
			sn22 = Resources.Load("Textures/Characters/SALLY_Ninja2_2") as Texture;
		}
		else 
		{
			sn2.DisableButton();
		}
		
		sc2t = false;
		succ2 = ValuableItemsManager.Instance.ReadAvailableSkinSN3 (ref sc2t);
		if (!succ2)
			sc2t = false;
		
		if (sc2t == true) 
		{
			sn31 = Resources.Load("Textures/Characters/SALLY_Ninja3_1") as Texture;
			sn32 = Resources.Load("Textures/Characters/SALLY_Ninja3_2") as Texture;
		}
		else 
		{
			sn3.DisableButton();
		}
	
	
	///Setting the actual skins on the characters
	int skc = 0;
	bool skincow = ValuableItemsManager.Instance.ReadSkinSallyCowboy (ref skc);
	if (!skincow) 		
		skc = 0;
		
	// Only indices 0 to 2 match; a saved 3 applies nothing here, and the Apply methods only ever
	// save 0 to 2.
	switch (skc) 
	{
	case 0:
		// ApplyCowboySkin1 also saves index 0, so a failed read writes 0 back to storage.
		ApplyCowboySkin1();
		break;

	case 1:
		ApplyCowboySkin2();
		break;

	case 2:
		ApplyCowboySkin3();
		break;		
	}
		
	//ninja
	skc = 0;
	skincow = ValuableItemsManager.Instance.ReadSkinSallyNinja (ref skc);
	if (!skincow) 		
		skc = 0;
	
	switch (skc) 
	{
	case 0:
		ApplyNinjaSkin1();
		break;

	case 1:
		ApplyNinjaSkin2();
		break;

	case 2:
		ApplyNinjaSkin3();
		break;
		}
	}
	
	
	//skins for choosing
	
	//cowboy
	public void ApplyCowboySkin1()
	{
		SallyCowboy1.mainTexture = sc11;
		SallyCowboy2.mainTexture = sc12;
		ValuableItemsManager.Instance.SaveSkinSallyCowboy (0);
	}
	
	public void ApplyCowboySkin2()
	{
		// Both textures are non-null only if Start found the skin available, so a locked skin is
		// ignored and nothing is saved.
		if (sc21 != null && sc22 != null)
		{
			SallyCowboy1.mainTexture = sc21;
			SallyCowboy2.mainTexture = sc22;
			ValuableItemsManager.Instance.SaveSkinSallyCowboy (1);
		}
	}
	
	public void ApplyCowboySkin3()
	{
		if (sc31 != null && sc32 != null)
		{	
			SallyCowboy1.mainTexture = sc31;
			SallyCowboy2.mainTexture = sc32;
			ValuableItemsManager.Instance.SaveSkinSallyCowboy (2);
		}
	}
	
	//ninja
	public void ApplyNinjaSkin1()
	{
		// Skin 1 has no null check; it always applies and saves 0, even with unset inspector
		// textures.
		SallyNinja1.mainTexture = sn11;
		SallyNinja2.mainTexture = sn12;
		ValuableItemsManager.Instance.SaveSkinSallyNinja (0);
	}
	
	public void ApplyNinjaSkin2()
	{
		if (sn21 != null && sn22 != null)
		{

		SallyNinja1.mainTexture = sn21;
		SallyNinja2.mainTexture = sn22;
		ValuableItemsManager.Instance.SaveSkinSallyNinja (1);
		}
	}
	
	public void ApplyNinjaSkin3()
	{	
		// Same lock check as ApplyNinjaSkin2, on the skin 3 textures.
		if (sn31 != null && sn32 != null)
		{
			SallyNinja1.mainTexture = sn31;
			SallyNinja2.mainTexture = sn32;
			ValuableItemsManager.Instance.SaveSkinSallyNinja (2);
		}
	}
	
	
	
}
