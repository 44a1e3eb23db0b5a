// Stand-in for NGUI's UILabel: text only (enabled comes from Behaviour). Not NGUI's code.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	/// <summary>
	/// The text the label shows.
	/// </summary>
	public string text = string.Empty;
}
