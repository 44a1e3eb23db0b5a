// Stand-in for NGUI's UISprite: sprite name and tint colour (enabled comes from Behaviour). Not NGUI's code.
using UnityEngine;

public class UISprite : MonoBehaviour
{
	/// <summary>
	/// The name of the atlas sprite shown.
	/// </summary>
	public string spriteName = string.Empty;

	/// <summary>
	/// The tint; its alpha is the sprite's opacity. White by default.
	/// </summary>
	public Color color = new Color(1f, 1f, 1f, 1f);
}
