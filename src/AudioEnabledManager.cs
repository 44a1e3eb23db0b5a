using UnityEngine;

/// <summary>
/// The sound and music settings outside the game scene, kept in PlayerPrefs "audioFxEnabled" and
/// "audioMusicEnabled" (0 = off; missing or any other value = on), the buttons' click sounds, and
/// the SFX / Music audio categories, muted at the start where off.
/// </summary>
public class AudioEnabledManager : MonoBehaviour
{
	public static AudioEnabledManager Instance;
	
	public UIPlaySound[] buttonSounds;
	
	private bool audioFxEnabled = true;
	private bool audioMusicEnabled = true;
	
	#region Unity Methods
	/// <summary>
	/// Reads the settings in Awake so other scripts' Start can already ask for them.
	/// </summary>
	void Awake()
	{
		Instance = this;
		audioFxEnabled = PlayerPrefs.GetInt("audioFxEnabled", -1) != 0;
		audioMusicEnabled = PlayerPrefs.GetInt("audioMusicEnabled", -1) != 0;
	}
	
	void Start()
	{
		if (!audioFxEnabled)
		{
			AudioController.SetCategoryVolume("SFX", 0f);
			ForceDeactivateFXButtons();
		}
		if (!audioMusicEnabled)
		{
			AudioController.SetCategoryVolume("Music", 0f);
		}
	}
	#endregion
	
	#region Public Methods
	public bool IsAudioFxEnabled()
	{
		return audioFxEnabled;
	}
	
	public void SetAudioFxEnabled(bool isEnabled)
	{
		audioFxEnabled = isEnabled;
		PlayerPrefs.SetInt("audioFxEnabled", isEnabled ? 1 : 0);
		PlayerPrefs.Save();
	}
	
	public bool IsAudioMusicEnabled()
	{
		return audioMusicEnabled;
	}
	
	public void SetAudioMusicEnabled(bool isEnabled)
	{
		audioMusicEnabled = isEnabled;
		PlayerPrefs.SetInt("audioMusicEnabled", isEnabled ? 1 : 0);
		PlayerPrefs.Save();
	}
	
	public void ForceActivateFXButtons()
	{
		for (int i = 0; i < buttonSounds.Length; i++)
		{
			buttonSounds[i].enabled = true;
		}
	}
	
	public void ForceDeactivateFXButtons()
	{
		for (int i = 0; i < buttonSounds.Length; i++)
		{
			buttonSounds[i].enabled = false;
		}
	}
	#endregion
}
