/*
 * Runs the settings screen for movement keybinds and mouse sensitivity. It loads the saved game
 * data in Awake, fills the key labels and sliders from it, then wires button and slider listeners
 * in Start and hides itself. Slider changes pass each value to SaveSystem with the in-memory
 * gameData, but SaveSystem.Save is called only when leaving through the back button. A keybind
 * button locks the other controls, shows the key-change panel and hands SetKeyChangeActive to
 * InputManager.RebindBinding as its callback.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{

    [Header("Keybind buttons")]
    [SerializeField] private Button forwardButton;
    [SerializeField] private Button backwardButton;
    [SerializeField] private Button leftButton;
    [SerializeField] private Button rightButton;

    [Header("Keybind texts")]
    [SerializeField]private TextMeshProUGUI forwardText;
    [SerializeField]private TextMeshProUGUI backwardText;
    [SerializeField]private TextMeshProUGUI leftText;
    [SerializeField]private TextMeshProUGUI rightText;

    [Header("Sensitivity sliders")]
    [SerializeField]private Slider sensitivityXSlider;
    [SerializeField]private Slider sensitivityYSlider;

    [Header("Navigation buttons")]
    [SerializeField] private Button backButton;
    [SerializeField] private Button DefaultsButton;

    [Header("References")]
    [SerializeField]private Transform keyChangePanel;
    [SerializeField]private Transform mainMenu;

    /// <summary>
    /// Loaded once in Awake and shared by the slider handlers, the reset and the save on exit.
    /// </summary>
    private SaveSystem.GameData gameData;
    private void Awake()
    {
        gameData = SaveSystem.Load();
        keyChangePanel.gameObject.SetActive(false);

        // Both refreshes run in Awake, before Start adds the onValueChanged listeners, so filling
        // the sliders here does not send the loaded values back through SetSensitivityX/Y.
        UpdateKeyTexts();
        UpdateSensitivitySliders();
    }
    private void Start()
    {
        forwardButton.onClick.AddListener(() => ChangeKey(forwardText, InputManager.Binding.Move_Forward));
        backwardButton.onClick.AddListener(() => ChangeKey(backwardText, InputManager.Binding.Move_Backward));
        leftButton.onClick.AddListener(() =>  ChangeKey(leftText, InputManager.Binding.Move_Left));
        rightButton.onClick.AddListener(() => ChangeKey(rightText, InputManager.Binding.Move_Right));

        backButton.onClick.AddListener(BackToMainMenu);
        DefaultsButton.onClick.AddListener(ResetToDefaults);

        sensitivityXSlider.onValueChanged.AddListener(value => SetSensitivityX(value));
        sensitivityYSlider.onValueChanged.AddListener(value => SetSensitivityY(value));


        // The menu hides itself only after wiring its listeners, so it has to be active when the
        // scene loads for Awake and Start to run at all.
        gameObject.SetActive(false);
    }
    private void ChangeKey(TextMeshProUGUI text, InputManager.Binding binding)
    {
        // Showing the panel first disables every other control, so no second rebind or navigation
        // can start while this one is pending.
        SetKeyChangeActive(true);
        InputManager.RebindBinding(binding, SetKeyChangeActive);
    }
    private void SetSensitivityX(float value)
    {
        SaveSystem.SetMouseSensitivityX(gameData, value);
    }
    private void SetSensitivityY(float value)
    {
        SaveSystem.SetMouseSensitivityY(gameData, value);
    }

    private void BackToMainMenu()
    {
        // Saving happens before the switch, because this is the only point where slider changes
        // are written out.
        SaveSystem.Save(gameData);
        mainMenu.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }
    private void ResetToDefaults()
    {
        InputManager.ResetKeyBinds();
        SaveSystem.ResetSettings(gameData);
        // The slider refresh runs after Start has added the listeners, so any slider whose value
        // changes fires onValueChanged and passes the default back through SetSensitivityX/Y.
        UpdateKeyTexts();
        UpdateSensitivitySliders();
    }

    private void UpdateKeyTexts()
    {
        // Indexing throws KeyNotFoundException if the returned dictionary lacks any of the four
        // movement bindings.
        Dictionary<InputManager.Binding, InputBinding> Keys = InputManager.GetAllKeyBinds();
        forwardText.text = Keys[InputManager.Binding.Move_Forward].ToDisplayString();
        backwardText.text = Keys[InputManager.Binding.Move_Backward].ToDisplayString();
        leftText.text = Keys[InputManager.Binding.Move_Left].ToDisplayString();
        rightText.text = Keys[InputManager.Binding.Move_Right].ToDisplayString();
    }
    private void UpdateSensitivitySliders()
    {
        SaveSystem.MouseSensitivity sensitivity = SaveSystem.GetMouseSensitivity(gameData);
        sensitivityXSlider.value = sensitivity.X;
        sensitivityYSlider.value = sensitivity.Y;
    }

    public void SetButtonsActive(bool active)
    {
        forwardButton.interactable = active;
        backwardButton.interactable = active;
        leftButton.interactable = active;
        rightButton.interactable = active;

        sensitivityXSlider.interactable = active;
        sensitivityYSlider.interactable = active;

        backButton.interactable = active;
        DefaultsButton.interactable = active;
    }

    /// <summary>
    /// A value of true starts a rebind, locking the controls and showing the panel, and false
    /// reverses both. The labels are refreshed on every call, so the new key appears as soon as the
    /// rebind callback runs.
    /// </summary>
    public void SetKeyChangeActive(bool active)
    {
        SetButtonsActive(!active);
        keyChangePanel.gameObject.SetActive(active);

        UpdateKeyTexts();
    }

}
