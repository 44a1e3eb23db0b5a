using UnityEngine;

/// <summary>
/// Common actions for an NGUI button: turning its object or collider on and off, greying or
/// darkening its sprite, and the scene changes and quit that buttons trigger.
/// </summary>
public class ButtonFunctions : MonoBehaviour
{
	/// <summary>
	/// The sprite tinted by Enable/Disable/DarkenButton. When left empty, the UISprite on this
	/// object is used.
	/// </summary>
	public UISprite sprite;
	
	private static readonly Color enabledColor = Color.white;
	private static readonly Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	private static readonly Color darkenedColor = new Color(0.25f, 0.25f, 0.25f, 1f);
	
	#region Public Methods
	public void ActivateInScene()
	{
		gameObject.SetActive(true);
	}
	
	public void DeactivateInScene()
	{
		gameObject.SetActive(false);
	}
	
	public void EnableCollider()
	{
		collider.enabled = true;
	}
	
	public void DisableCollider()
	{
		collider.enabled = false;
	}
	
	/// <summary>
	/// Usable again: collider on and the sprite back to white.
	/// </summary>
	public void EnableButton()
	{
		collider.enabled = true;
		SetSpriteColor(enabledColor);
	}
	
	/// <summary>
	/// Unusable: collider off and the sprite greyed.
	/// </summary>
	public void DisableButton()
	{
		collider.enabled = false;
		SetSpriteColor(disabledColor);
	}
	
	public void EnableUIButton()
	{
		EnableButton();
	}
	
	public void DisableUIButton()
	{
		DisableButton();
	}
	
	/// <summary>
	/// Only the sprite colour changes; the collider is left as it is.
	/// </summary>
	public void DarkenButton()
	{
		SetSpriteColor(darkenedColor);
	}
	
	/// <summary>
	/// The next scene starts at normal speed, also when left from the paused game.
	/// </summary>
	public void LaunchMainMenuSceneNoLoading()
	{
		Time.timeScale = 1f;
		Application.LoadLevel("MainMenuScene");
	}
	
	public void LaunchStoreSceneNoLoading()
	{
		Time.timeScale = 1f;
		Application.LoadLevel("StoreScene");
	}
	
	public void LaunchGameSceneNoLoading()
	{
		Time.timeScale = 1f;
		Application.LoadLevel("GameScene");
	}
	
	public void LaunchOptionsSceneNoLoading()
	{
		Time.timeScale = 1f;
		Application.LoadLevel("OptionsScene");
	}
	
	public void QuitApp()
	{
		Application.Quit();
	}
	#endregion
	
	private void SetSpriteColor(Color color)
	{
		// Resolved on use, since HUD buttons may be disabled before their object ever woke.
		if (sprite == null)
		{
			sprite = GetComponent<UISprite>();
		}
		if (sprite != null)
		{
			sprite.color = color;
		}
	}
}
