using UnityEngine;

/// <summary>
/// Sets or appends the text of the UILabel on this object.
/// </summary>
public class ChangeLabelText : MonoBehaviour
{
	private UILabel label;
	
	#region Public Methods
	public void SetLabelText(string text)
	{
		GetLabel().text = text;
	}
	
	public void AddLabelText(string text)
	{
		UILabel l = GetLabel();
		l.text = l.text + text;
	}
	#endregion
	
	/// <summary>
	/// Looked up on first use rather than in Awake, since labels are often written while their
	/// object is still inactive.
	/// </summary>
	private UILabel GetLabel()
	{
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
		return label;
	}
}
