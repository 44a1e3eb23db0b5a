/*
 * Sets the assigned scroll bar's value from a single float.
 */
using UnityEngine;

public class StoreScrollBar : MonoBehaviour 
{
	public UIScrollBar scrollBar;

	public void SetScrollbarValue(float val)
	{
		scrollBar.value = val;
	}
}
