/*
 * At start, loads the saved ninja skin's two textures into sn1 and sn2, then assigns them to the
 * two ninja materials.
 */
using UnityEngine;

public class SkinPickerMainMenu : MonoBehaviour 
{
	public Material SallyNinja1,SallyNinja2;
	public Texture sn1,sn2;
	
	// Use this for initialization
	void Start () 
	{			
		int skn = 0;
		// Unlike SkinPicker, the read's return value is not checked here.
		ValuableItemsManager.Instance.ReadSkinSallyNinja (ref skn);
		
		switch (skn) 
		{
			
		case 0:
			sn1 = Resources.Load ("Textures/Characters/SALLY_Ninja1_1") as Texture;
			sn2 = Resources.Load ("Textures/Characters/SALLY_Ninja1_2") as Texture;
			break;	
		case 1:
			sn1 = Resources.Load ("Textures/Characters/SALLY_Ninja2_1") as Texture;
			sn2 = Resources.Load ("Textures/Characters/SALLY_Ninja2_2") as Texture;
			break;
		case 2:
			sn1 = Resources.Load ("Textures/Characters/SALLY_Ninja3_1") as Texture;
			sn2 = Resources.Load ("Textures/Characters/SALLY_Ninja3_2") as Texture;
			break;
		}
		
		// Assigned after the switch, so an index outside 0 to 2 applies whatever sn1 and sn2 held
		// from the inspector.
		SallyNinja1.mainTexture = sn1;
		SallyNinja2.mainTexture = sn2;
		
	}
}
