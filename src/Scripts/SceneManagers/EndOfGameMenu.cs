/*
 * Shows a win or loss message based on SceneManager.playerWon, once, in Awake. It also unlocks and
 * shows the cursor and wires the back button to SceneManager.LoadMenu.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndOfGameMenu : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI resultText;
    [SerializeField] private Button backToMenuButton;

    private void Awake()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        backToMenuButton.onClick.AddListener(BackToMenu);
        backToMenuButton.interactable = true;

        // LevelManager sets this static before it loads this scene.
        if (SceneManager.playerWon)
        {
            Won();
        }
        else
        {
            Lost();
        }
    }

    public void Won()
    {
        resultText.text = "You won!";
    }

    public void Lost()
    {
        resultText.text = "You lost!";
    }

    private void BackToMenu()
    {
        SceneManager.LoadMenu();
    }
}
