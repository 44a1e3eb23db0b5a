/*
 * At start, reads the saved cowboy and ninja skin indices from ValuableItemsManager and loads the
 * matching texture pair from Resources onto two materials per outfit. A failed read counts as
 * index 0, the first skin. Materials are references, so every renderer sharing these materials
 * shows the new textures.
 */
using UnityEngine;

public class SkinPicker : MonoBehaviour 
{
	/// <summary>
	/// Each outfit has two materials, taking the _1 and _2 texture of the chosen skin.
	/// </summary>
	public Material SallyCowboy1,SallyCowboy2,SallyNinja1,SallyNinja2;
	
	// Use this for initialization
	void Start () 
	{
		//cowboy
		int skc = 0;
		// The ref value is used only when the read returns true; otherwise the first skin, index
		// 0, is applied.
		bool skincow = ValuableItemsManager.Instance.ReadSkinSallyCowboy (ref skc);
		if (!skincow) 		
			skc = 0;
		
		// Saved value 2 is the options screen's third skin, the Cowboy4 textures it shows, as is 3;
		// any other value matches no case and leaves the materials as they were.
		switch (skc) 
		{
		// Resources.Load yields null for a missing path, and the as-cast then sets mainTexture to
		// null.
		case 0:
			Texture texture = Resources.Load ("Textures/Characters/SALLY_Cowboy1_1") as Texture;
			SallyCowboy1.mainTexture = texture;
			texture = Resources.Load ("Textures/Characters/SALLY_Cowboy1_2") as Texture;
			SallyCowboy2.mainTexture = texture;
			break;
		case 1:
			Texture texture1 = Resources.Load ("Textures/Characters/SALLY_Cowboy2_1") as Texture;
			SallyCowboy1.mainTexture = texture1;
			Texture texture2 = Resources.Load ("Textures/Characters/SALLY_Cowboy2_2") as Texture;
			SallyCowboy2.mainTexture = texture2;
			break;
		case 2:
			Texture texturec1 = Resources.Load ("Textures/Characters/SALLY_Cowboy4_1") as Texture;
			SallyCowboy1.mainTexture = texturec1;
			Texture texturec2 = Resources.Load ("Textures/Characters/SALLY_Cowboy4_2") as Texture;
			SallyCowboy2.mainTexture = texturec2;
			break;
		case 3:
			Texture texturec3 = Resources.Load ("Textures/Characters/SALLY_Cowboy4_1") as Texture;
			SallyCowboy1.mainTexture = texturec3 ;
			Texture texturec4 = Resources.Load ("Textures/Characters/SALLY_Cowboy4_2") as Texture;
			SallyCowboy2.mainTexture = texturec4;
			break;
		}
		
		//ninja
		int skn = 0;
		// Same fallback as the cowboy read: a failed read means index 0.
		bool skinnin = ValuableItemsManager.Instance.ReadSkinSallyNinja (ref skn);
		if (!skinnin)
			skn = 0;
		
		// Ninja skins use indices 0 to 2; any other saved value leaves both ninja materials
		// unchanged.
		switch (skn) 
		{
		case 0:
			Texture texture3 = Resources.Load ("Textures/Characters/SALLY_Ninja1_1") as Texture;
			SallyNinja1.mainTexture = texture3;
			Texture texture4 = Resources.Load ("Textures/Characters/SALLY_Ninja1_2") as Texture;
			SallyNinja2.mainTexture = texture4;
			break;	
		case 1:
			Texture texturen1 = Resources.Load ("Textures/Characters/SALLY_Ninja2_1") as Texture;
			SallyNinja1.mainTexture = texturen1;
			Texture texturen2 = Resources.Load ("Textures/Characters/SALLY_Ninja2_2") as Texture;
			SallyNinja2.mainTexture = texturen2;
			break;
		case 2:
			Texture texturen3 = Resources.Load ("Textures/Characters/SALLY_Ninja3_1") as Texture;
			SallyNinja1.mainTexture = texturen3;
			Texture texturen4 = Resources.Load ("Textures/Characters/SALLY_Ninja3_2") as Texture;
			SallyNinja2.mainTexture = texturen4;
			break;
		}
		
	}
}
