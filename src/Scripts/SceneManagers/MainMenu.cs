/*
 * Wires the main menu buttons in Awake. Play loads Level_1, Settings shows the settings panel and
 * hides this menu, and Quit exits. It also unlocks and shows the cursor.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    [SerializeField] private Button playButton;
    [SerializeField] private Button settingsButton;
    [SerializeField] private Button quitButton;
    [SerializeField] private Transform settingsMenu;

    private void Awake()
    {
        playButton.onClick.AddListener(OnPlayButtonClicked);
        settingsButton.onClick.AddListener(OnSettingsButtonClicked);
        quitButton.onClick.AddListener(OnQuitButtonClicked);

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }


    private void OnPlayButtonClicked()
    {
        SceneManager.LoadScene(SceneManager.Scene.Level_1, true);
    } 
    
    private void OnSettingsButtonClicked()
    {
        settingsMenu.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    private void OnQuitButtonClicked()
    {
        // Has no effect when running inside the Unity editor.
        Application.Quit();
    }
}
