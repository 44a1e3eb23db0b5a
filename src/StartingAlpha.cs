using UnityEngine;

public class StartingAlpha : MonoBehaviour 
{
	public UIPanel panel;

	// Use this for initialization
	void Awake () 
	{
		// Runs in Awake so the panel is already hidden before its first rendered frame.
		panel.alpha = 0.0f;
	}
}
