/*
 * Singleton pause screen that toggles on the input manager's pause event and from its buttons.
 * Each toggle flips one flag, calls the time manager to pause or resume, frees or locks the
 * cursor, and shows or hides the menu panel. The restart and main-menu buttons toggle first so the
 * game leaves the paused state before the scene calls. The time manager is taken in Start, so
 * toggling relies on Start having run.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    public static PauseMenu Instance {get; private set;}

    [Header("References")]
    [SerializeField]private Transform pauseMenu;
    [SerializeField] private Button continueButton;
    [SerializeField] private Button restartButton;
    [SerializeField] private Button backToMainMenuButton;
    [SerializeField] private Button quitButton;

    private bool isPaused = false;

    private TimeManager timeManager;

    private void Awake()
    {
        // A second copy destroys itself before subscribing or wiring buttons, so only the first
        // instance reacts to input.
        if (Instance != null)
        {
            Debug.LogError("Multiple instances of PauseMenu found in the scene. Only one is allowed.");
            Destroy(gameObject);
            return;
        }
        Instance = this;
        InputManager.OnPausePerformedEvent += TogglePauseHandler;

        continueButton.onClick.AddListener(OnContinueButtonClicked);
        restartButton.onClick.AddListener(OnRestartButtonClicked);
        backToMainMenuButton.onClick.AddListener(OnBackToMainMenuButtonClicked);
        quitButton.onClick.AddListener(OnQuitButtonClicked);
        // Hides the panel at startup, since the flag starts false.
        ShowPauseMenu(isPaused);
    }

    private void Start()
    {
        timeManager = TimeManager.Instance;
    }
    private void OnDestroy()
    {
        InputManager.OnPausePerformedEvent -= TogglePauseHandler;
    }
    private void TogglePauseHandler(object sender, EventArgs args)
    {        
        TogglePause();
    }
    private void TogglePause() {
        isPaused = !isPaused;

        if(isPaused) {
            timeManager.Pause();

            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        } else {
            timeManager.Unpause();

            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        ShowPauseMenu(isPaused);
    }

    private void OnContinueButtonClicked()
    {
        TogglePause();
    }
    private void OnRestartButtonClicked()
    {

        // Assumes the game is paused when this is clicked, so the toggle resumes time and locks
        // the cursor before the scene reloads.
        TogglePause();
        SceneManager.ReloadScene();
    }
    private void OnBackToMainMenuButtonClicked()
    {
        TogglePause();
        SceneManager.LoadMenu();
    }
    private void OnQuitButtonClicked()
    {
        // Application.Quit has no effect in the editor, so the log line is the visible sign there.
        Debug.Log("Quitting the game...");
        Application.Quit();
    }

    private void ShowPauseMenu(bool show)
    {
        pauseMenu.gameObject.SetActive(show);
    }

    public bool IsPaused()
    {
        return isPaused;
    }

}
