/*
 * Tracks the quit confirmation prompt through a singleton set in Awake. Showing the prompt
 * activates it, calls DisableCollider on the resume, restart and back-to-menu buttons, and plays
 * the dark overlay tween forward. Hiding undoes each of these steps, so the two calls are meant to
 * be paired.
 */
using UnityEngine;

public class ButtonActions : MonoBehaviour
{
    public static ButtonActions Instance;

    public ButtonFunctions promptQuit;
    public ButtonFunctions resumeButton;
    public ButtonFunctions restartButton;
    public ButtonFunctions backmenuButton;

    public TweenAlpha darkmenuTweenA;

    /// <summary>
    /// Only ShowPromptQuitGame and HidePromptQuitGame change this; IsPromptQuitShowing reports it.
    /// </summary>
    private bool promptQuitShowing;

    #region Unity Methods
    void Awake()
    {
        Instance = this;
    }
    #endregion

    #region Public Methods
    public void ShowPromptQuitGame()
    {
        promptQuitShowing = true;
        promptQuit.ActivateInScene();
        resumeButton.DisableCollider();
        restartButton.DisableCollider();
        backmenuButton.DisableCollider();
		darkmenuTweenA.PlayForward();
    }

    public void HidePromptQuitGame()
    {
        promptQuitShowing = false;
        promptQuit.DeactivateInScene();
        resumeButton.EnableCollider();
        restartButton.EnableCollider();
        backmenuButton.EnableCollider();
		darkmenuTweenA.PlayReverse();
    }

    public bool IsPromptQuitShowing()
    {
        return promptQuitShowing;
    }
    #endregion
}
