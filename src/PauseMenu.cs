/*
 * Runs the in-game pause menu. Opening it stops time, hides the rest of the UI and switches the
 * game state to PAUSE_MENU; OnContinue reverses each of those steps. The buttons switch between
 * the options, save, load and milestones sub-panels, and each handler shows one panel and hides
 * the others. The save panel's button is enabled only while the name field has text. The isOpen
 * flag decides whether a toggle opens or closes the menu.
 */
using RensaTro;
using RensaTro.Enums;
using RensaTro.SaveSystem;
using RensaTro.UI.Tooltip;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using StateManager = RensaTro.StateManager;
using TickManager = RensaTro.TickManager;

public class PauseMenu : MonoBehaviour
{
    [Header("Header")] public TMP_Text playerName;
    public TMP_Text score;

    [Header("Main buttons")] public Button continueButton;
    public Button saveGameButton;
    public Button loadGameButton;
    public Button hostGameButton;
    public Button milestonesButton;
    public Button optionsButton;
    public Button mainmenuButton;
    public Button quitButton;

    [Header("Main panels")] public GameObject contentPanel;
    public GameObject mainPanel;
    public GameObject optionsPanel;
    public GameObject savePanel;
    public GameObject loadPanel;
    public GameObject milestonesPanel;

    [Header("Save Panel")] public Button saveButton;
    public TMP_InputField saveNameInput;

    [Header("Extra")]
    public GameObject quitGamePrefab;

    /// <summary>
    /// Set only by OpenPauseMenu and OnContinue; TogglePauseMenu reads it to choose between them.
    /// </summary>
    private bool isOpen = false;

    void Start()
    {
        continueButton.onClick.AddListener(OnContinue);
        saveGameButton.onClick.AddListener(OnSaveGamePanelOpened);
        loadGameButton.onClick.AddListener(OnLoadGamePanelOpened);
        milestonesButton.onClick.AddListener(OnMilestonesPanelOpened);
        optionsButton.onClick.AddListener(OnOptions);
        mainmenuButton.onClick.AddListener(OnMainMenu);
        // Limited builds ask for confirmation through quitGamePrefab before quitting; other builds
        // quit immediately.
        if (MonoSingleton<BuildFeatureManager>.Instance.LimitedBuild)
        {
            quitButton.RegisterWithConfirmationDialog(quitGamePrefab, OnQuit);
        }
        else
            quitButton.onClick.AddListener(OnQuit);
        
        saveButton.onClick.AddListener(OnSaveGame);   

        saveNameInput.onValueChanged.AddListener(Inputchanged);
        // The field is cleared after its listener is attached, so a change in the text goes
        // through Inputchanged and leaves the save button disabled.
        saveNameInput.text = "";
    }

    void Inputchanged(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            saveButton.interactable = false;
        }
        else
        {
            saveButton.interactable = true;
        }
    }

    private void OnSaveGame()
    {
        // Saves as a user-defined save, with the typed text as its name and the current profile's
        // game options.
        MonoSingleton<SaveManager>.Instance.SaveGame(SaveData.Current.profile.gameOptions, SaveType.UserDefined,
            saveNameInput.text);
        // Clearing the name disables the save button again through Inputchanged, before the menu
        // is closed.
        saveNameInput.text = "";
        OnContinue();
    }

    private void OnQuit()
    {
        Application.Quit();
    }

    private void OnMainMenu()
    {
        // Only the content panel is hidden here. Time, the UI and the game state are left as they
        // were for the scene load.
        contentPanel.gameObject.SetActive(false);

        // The null-conditional skips hiding the indicator when no PausedGameVisualizer instance
        // exists.
        MonoSingleton<PausedGameVisualizer>.Instance?.HideIndicator();
        MonoSingleton<global::RensaTro.FISceneManager>.Instance.CallLoadMainMenu();
    }

    private void OnOptions()
    {
        optionsPanel.SetActive(true);
        savePanel.SetActive(false);
        loadPanel.SetActive(false);
        milestonesPanel.SetActive(false);
    }

    private void OnMilestonesPanelOpened()
    {
        optionsPanel.SetActive(false);
        savePanel.SetActive(false);
        loadPanel.SetActive(false);
        milestonesPanel.SetActive(true);
        // Redraw runs after the panel is activated.
        milestonesPanel.GetComponent<MilestoneUIManager>().Redraw();
    }

    private void OnLoadGamePanelOpened()
    {
        savePanel.SetActive(false);
        loadPanel.SetActive(true);
        optionsPanel.SetActive(false);
        milestonesPanel.SetActive(false);
        // The load panel lists the saves of the current profile, found by its player name.
        loadPanel.GetComponent<SaveLoad>().OnProfileSaves(SaveData.Current.profile.playerName);
    }

    private void OnSaveGamePanelOpened()
    {
        savePanel.SetActive(true);
        optionsPanel.SetActive(false);
        loadPanel.SetActive(false);
        milestonesPanel.SetActive(false);
    }

    /// <summary>
    /// Public so the trigger and OnSaveGame can close the menu. It undoes each step of
    /// OpenPauseMenu and also cleans up the milestone items.
    /// </summary>
    public void OnContinue()
    {
        isOpen = false;
        contentPanel.gameObject.SetActive(false);
        MonoSingleton<TickManager>.Instance.ResumeTime();
        MonoSingleton<UIManager>.Instance.ShowAll();
        StateManager.Instance().ChangeGameState(GameState.OVERWORLD);
        
        milestonesPanel.GetComponent<MilestoneUIManager>().CleanupOldItems();
        TooltipManager.HideAll();
    }

    public void TogglePauseMenu()
    {
        // Toggles are ignored while the UI manager is transitioning.
        if (MonoSingleton<UIManager>.Instance.IsTransitioning) return;

        if (isOpen)
        {
            OnContinue();
            return;
        }

        OpenPauseMenu();
    }

    public void OpenPauseMenu()
    {
        isOpen = true;
        contentPanel.gameObject.SetActive(true);
        // Every sub-panel is closed, so the menu always opens on its main panel.
        optionsPanel.SetActive(false);
        savePanel.SetActive(false);
        loadPanel.SetActive(false);
        milestonesPanel.SetActive(false);
        // When no save or profile exists, the null-conditional gives null, and the label shows
        // only the localised suffix.
        playerName.text = SaveData.Current?.profile?.playerName + LocalisationSystem.GetLocalisedValue("lbl_pause_forge");
        MonoSingleton<TickManager>.Instance.StopTime();
        
        MonoSingleton<UIManager>.Instance.HideAll();

        StateManager.Instance().ChangeGameState(GameState.PAUSE_MENU);

        TooltipManager.HideAll();
    }
}
