/*
 * Builds the options screen: it connects every tab, slider, toggle, dropdown and input field to a
 * setter, fills the language and font lists, and then loads the current values. Each setter
 * updates GameOptionsManager, SoundManager or FontManager and then calls SaveSettings, which
 * writes the full set of settings to PlayerPrefs. Start must run LoadSettings last, because
 * SaveSettings does nothing until _loaded is true. This lets the controls be filled without
 * writing half-loaded values back. Changing the language or font saves first and then reloads the
 * main menu.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro;
using RensaTro.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WindowManager = RensaTro.WindowManager;

public class MenuOptions : MonoBehaviour
{
    [Header("Tab Buttons")]
    public Button optionsBackButton;
    public Button optionsGameButton;
    public Button optionsControlsButton;
    public Button optionsVideoButton;
    public Button optionsAudioButton;
    [Header("Tabs")]
    public GameObject optionsGamePanel;
    public GameObject optionsControlPanel;
    public GameObject optionsVideoPanel;
    public GameObject optionsAudioPanel;

    /// <summary>
    /// The four panels handed to every tab button, so each button knows which panels it switches
    /// between.
    /// </summary>
    private List<GameObject> _allTabs;

    [Header("Game Settings")]
    public TMP_Dropdown gridlineSettingsDropdown;
    
    public TMP_InputField autoSaveInterval;
    public TMP_InputField maxAutoSaves;
    public TMP_InputField maxQuickSaves;

    public Button resetSaves;
    public Button resetPlayerPrefs;
    
    
    public Button showCreditsButton;
    public Credits creditsScript;
    
    public Toggle enableDayNight;
    public Toggle autoOpenWindow;
    public Toggle enableDeleteConfirmation;
    public Toggle enableTutorial;
    
    /// <summary>
    /// Local copies of the settings that SaveSettings writes. LoadGameSettings fills them and the
    /// setters update them, so saving does not read back from the UI controls.
    /// </summary>
    private GridLineSettings _currentGridLinesSettings;
    private bool _useAmPm;
    private float _currentAutoSaveInterval;
    private int _currentMaxAutoSaves;
    private int _currentMaxQuickSaves;
    private bool _dayNightEnabled;
    private bool _autoOpenWindow;
    /// <summary>
    /// This starting value is replaced by LoadGameSettings before anything can be saved.
    /// </summary>
    private float _currentYoinkIntensity = 3f;

    public TMP_Dropdown languageDropdown;
    public TMP_Dropdown fontDropDown;
    public TMP_Dropdown timeFormatDropdown;
    public Slider workerYoinkIntensity;
    
    [Header("Audio Settings")]
    public Slider masterVolumeSlider;
    public Slider musicVolumeSlider;
    public Slider uiEffectsVolumeSlider;
    public Slider stationEffectsVolumeSlider;
    public Slider ambientEffectsVolumeSlider;

    /// <summary>
    /// False until LoadSettings finishes, and reset by ResetPlayerPrefs. SaveSettings checks it so
    /// that listeners fired while loading do not persist anything.
    /// </summary>
    private bool _loaded;

    /// <summary>
    /// Language enum values left out of the language dropdown. Entries are matched against the enum
    /// names by text.
    /// </summary>
    public List<LocalisationSystem.Language> disabledLanguages;
    
    private void Start()
    {
        optionsBackButton.onClick.AddListener(OnOptionsBack);
        
        masterVolumeSlider.onValueChanged.AddListener(SetMasterVolume);
        musicVolumeSlider.onValueChanged.AddListener(SetMusicVolume);
        uiEffectsVolumeSlider.onValueChanged.AddListener(SetUIEffectsVolume);
        stationEffectsVolumeSlider.onValueChanged.AddListener(SetStationEffectsVolume);
        ambientEffectsVolumeSlider.onValueChanged.AddListener(SetAmbientEffectsVolume);

        autoSaveInterval.onValueChanged.AddListener(SetAutoSaveInterval);

        // The strings passed here are localisation keys for the confirmation dialog text. The
        // action runs only through the dialog.
        resetSaves.RegisterWithConfirmationDialog("game_dialog_confirm_save_delete",
            MonoSingleton<SaveManager>.Instance.DeleteAllSaves);
        resetPlayerPrefs.RegisterWithConfirmationDialog("game_dialog_confirm_playerprefs_delete",
            ResetPlayerPrefs);

        // With no credits script assigned, the credits button gets no listener at all.
        if (creditsScript != null)
        {
            showCreditsButton.onClick.AddListener(creditsScript.Show);
        }
        
        // The language options must exist before LoadSettings runs, because InitLanguage searches
        // these options by text.
        LoadLanguageOptions();
        LoadFontOption();
        
        workerYoinkIntensity.onValueChanged.AddListener(SetWorkerYoinkIntensity);
        maxAutoSaves.onValueChanged.AddListener(SetMaxAutoSaves);

        // Each option's text is used as a localisation key and replaced by its translation. This
        // only works once, which is why it happens in Start and not on every load.
        foreach (var option in gridlineSettingsDropdown.options) option.text = LocalisationSystem.GetLocalisedValue(option.text);
        gridlineSettingsDropdown.onValueChanged.AddListener(SetGridLinesSetting);

        foreach (var option in timeFormatDropdown.options) option.text = LocalisationSystem.GetLocalisedValue(option.text);
        timeFormatDropdown.onValueChanged.AddListener(SetTimeFormat);
        
        maxQuickSaves.onValueChanged.AddListener(SetMaxQuickSaves);
        
        enableDayNight.onValueChanged.AddListener(SetDayNightEnabled);
        autoOpenWindow.onValueChanged.AddListener(SetAutoOpenWindow);
        enableDeleteConfirmation.onValueChanged.AddListener(SetEnableDeleteConfirmation);
        enableTutorial.onValueChanged.AddListener(SetEnableTutorial);

        // Each tab button receives its own panel plus the shared list of all four.
        _allTabs = new List<GameObject>
        {
            optionsGamePanel,
            optionsControlPanel,
            optionsVideoPanel,
            optionsAudioPanel
        };
        optionsGameButton.RegisterTab(optionsGamePanel, _allTabs);
        optionsControlsButton.RegisterTab(optionsControlPanel, _allTabs);
        optionsVideoButton.RegisterTab(optionsVideoPanel, _allTabs);
        optionsAudioButton.RegisterTab(optionsAudioPanel, _allTabs);

        // Runs after every listener is attached. The listeners fire while the controls are filled,
        // but SaveSettings ignores them until _loaded is set.
        LoadSettings();
    }

    private void SetTimeFormat(int index)
    {
        // Option 1 means AM/PM and any other index means not; LoadGameSettings uses the same 0/1
        // mapping.
        _useAmPm = index == 1;
        MonoSingleton<GameOptionsManager>.Instance.UseAmPm = _useAmPm;
        SaveSettings();
    }

    private void ResetPlayerPrefs()
    {
        // _loaded is cleared before the reload so that the listeners firing in LoadSettings do not
        // write the freshly loaded defaults back right away.
        PlayerPrefs.DeleteAll();
        _loaded = false;
        MonoSingleton<GameOptionsManager>.Instance.ReloadGameSettings();
        LoadSettings();
    }
    
    private void LoadLanguageOptions()
    {
        languageDropdown.ClearOptions();
        languageDropdown.onValueChanged.AddListener(SetLanguage);

        var languages = new List<string>();
        
        // The options are the raw enum names, not localised text. SetLanguage and InitLanguage
        // rely on this to match options back to enum values.
        var list = System.Enum.GetNames(typeof(LocalisationSystem.Language))
            .Where(item => !disabledLanguages.Any(x => item == x.ToString()));
        
        // Beta builds offer only English and Nederlands, and still only if neither is in
        // disabledLanguages.
        if (MonoSingleton<BuildFeatureManager>.Instance.BetaBuild)
        {
            foreach (var item in list)
            {
                if (item == LocalisationSystem.Language.English.ToString()
                    || item == LocalisationSystem.Language.Nederlands.ToString())
                    languages.Add(item);
            }
        }
        else
        {
            foreach (var item in list)
            {
                languages.Add(item);
            }
        }
        
        languageDropdown.AddOptions(languages);
        languageDropdown.RefreshShownValue();
    }

    private void LoadFontOption()
    {
        fontDropDown.ClearOptions();
        fontDropDown.onValueChanged.AddListener(SetFont);
        // Index 0 is the built-in entry. From index 1 on come the OS font names, sorted by name,
        // each read by loading a Font from its path.
        var fonts = new List<string> { "Forge Industry" };
        foreach (var font in UnityEngine.Font.GetPathsToOSFonts().Select(x => new UnityEngine.Font(x).name).OrderBy(x => x).ToArray())
        {
            fonts.Add(font);
        }
        
        fontDropDown.AddOptions(fonts);
        fontDropDown.RefreshShownValue();
    }

    private void SetAutoOpenWindow(bool enabled)
    {
        _autoOpenWindow = enabled;
        MonoSingleton<GameOptionsManager>.Instance.AutoOpenWindow = enabled;
        SaveSettings();
    }

    private void SetEnableDeleteConfirmation(bool value)
    {
        MonoSingleton<GameOptionsManager>.Instance.EnableDeleteConfirmation = value;
        SaveSettings();
    }

    private void SetEnableTutorial(bool value)
    {
        MonoSingleton<GameOptionsManager>.Instance.EnableTutorial = value;
        SaveSettings();
    }

    private void SetFont(int fontIndex)
    {
        // The dropdown index is passed on unchanged, so FontManager must read it with the same
        // order that LoadFontOption builds.
        MonoSingleton<FontManager>.Instance.SetOSFont(fontIndex);
        SaveSettings();
        MonoSingleton<global::RensaTro.FISceneManager>.Instance.CallLoadMainMenu();
    }
    
    private void SetDayNightEnabled(bool enabled)
    {
        _dayNightEnabled = enabled;
        MonoSingleton<GameOptionsManager>.Instance.EnableDayNight = enabled;
        SaveSettings();
    }
    
    private void SetMaxQuickSaves(string max)
    {
        // Empty or non-numeric text, including while the field is being cleared during editing,
        // is ignored and the previous value is kept.
        if (!int.TryParse(max, out var value)) return;
        _currentMaxQuickSaves = value;
        SaveSettings();
    }
    
    private void SetMaxAutoSaves(string max)
    {
        // Same parse rule as SetMaxQuickSaves: text that is not an integer is ignored.
        if (!int.TryParse(max, out var value)) return;
        _currentMaxAutoSaves = value;
        SaveSettings();
    }
    
    private void SetGridLinesSetting(int setting)
    {
        // The dropdown index is cast straight to the enum, so the option order must match the
        // declared GridLineSettings values.
        MonoSingleton<GameOptionsManager>.Instance.GridLines = (GridLineSettings)setting;
        _currentGridLinesSettings = (GridLineSettings) setting;
        SaveSettings();
    }
    
    private void SetAutoSaveInterval(string interval)
    {
        // The value is parsed as an integer but stored as a float. For example, "5" gives 5f,
        // while "2.5" fails to parse and leaves the old interval in place.
        if (!int.TryParse(interval, out var value)) return;
        _currentAutoSaveInterval = value;
        SaveSettings();
    }

    private void SetLanguage(int languageIndex)
    {
        // The chosen option's text is matched to an enum name. If no name matches, FirstOrDefault
        // returns the enum's default value.
        LocalisationSystem.language = System.Enum.GetValues(typeof(LocalisationSystem.Language)).Cast<LocalisationSystem.Language>()
            .FirstOrDefault(x => x.ToString() == languageDropdown.options[languageIndex].text);
        // The setting is saved before the main menu reload is requested, so the new language is
        // already in PlayerPrefs.
        SaveSettings();
        
        MonoSingleton<global::RensaTro.FISceneManager>.Instance.CallLoadMainMenu();
    }

    private void OnOptionsBack()
    {
        // Saves once more before hiding this object.
        SaveSettings();
        gameObject.SetActive(false);
    }

    private void SetMasterVolume(float volume)
    {
        MonoSingleton<SoundManager>.Instance.ChangeMasterVolume(volume);
        SaveSettings();
    }

    private void SetMusicVolume(float volume)
    {
        MonoSingleton<SoundManager>.Instance.ChangeMusicVolume(volume);
        SaveSettings();
    }

    private void SetUIEffectsVolume(float volume)
    {
        MonoSingleton<SoundManager>.Instance.ChangeEffectVolume(volume);
        SaveSettings();
    }
    
    private void SetStationEffectsVolume(float volume)
    {
        MonoSingleton<GameOptionsManager>.Instance.StationSFXVolume = volume;
        // The notification is skipped when no EventManager instance exists; the volume is still
        // stored on GameOptionsManager.
        if (MonoSingleton<global::RensaTro.EventManager>.Instance != null)
        {
            MonoSingleton<global::RensaTro.EventManager>.Instance.CallStationSFXChanged();
        }

        SaveSettings();
    }

    private void SetAmbientEffectsVolume(float volume)
    {
        MonoSingleton<SoundManager>.Instance.ChangeAmbientEffectVolume(volume);
        SaveSettings();
    }

    private void SetWorkerYoinkIntensity(float intensity)
    {
        MonoSingleton<GameOptionsManager>.Instance.YoinkIntensity = intensity;
        _currentYoinkIntensity = intensity;
        SaveSettings();
    }

    /// <summary>
    /// Writes the whole settings set on every single change. The autosave interval and the
    /// quick-save and auto-save limits are also pushed to GameOptionsManager here rather than in
    /// their setters.
    /// </summary>
    private void SaveSettings()
    {
        // Skipped while loading, so controls filled during LoadSettings cannot overwrite stored
        // values.
        if (!_loaded) return;
        // The volumes come from GameOptionsManager, not from the sliders, so whatever values it
        // holds at this point are what gets stored.
        PlayerPrefs.SetFloat("MasterVolume", MonoSingleton<GameOptionsManager>.Instance.MasterVolume);
        PlayerPrefs.SetFloat("MusicVolume", MonoSingleton<GameOptionsManager>.Instance.MusicVolume);
        PlayerPrefs.SetFloat("UIEffectsVolume", MonoSingleton<GameOptionsManager>.Instance.UISFXVolume);
        PlayerPrefs.SetFloat("StationEffectsVolume", MonoSingleton<GameOptionsManager>.Instance.StationSFXVolume);
        PlayerPrefs.SetFloat("AmbientEffectsVolume", MonoSingleton<GameOptionsManager>.Instance.AmbientUISFXVolume);
        PlayerPrefs.SetFloat("WorkerYoinkIntensity", _currentYoinkIntensity);
        // This stores the enum's numeric value, and InitLanguage reads it back as a position in
        // the enum's declared values.
        PlayerPrefs.SetInt("LanguageSetting", System.Convert.ToInt32(LocalisationSystem.language));
        PlayerPrefs.SetFloat("AutoSaveInterval", _currentAutoSaveInterval);
        PlayerPrefs.SetInt("MaxQuickSaves", _currentMaxQuickSaves);
        PlayerPrefs.SetInt("MaxAutoSaves", _currentMaxAutoSaves);
        // Booleans are stored as 1 or 0, the form PlayerPrefsHelpers.LoadBool reads back with its
        // == 1 test.
        PlayerPrefs.SetInt("DayNightEnabled", _dayNightEnabled ? 1 : 0);
        PlayerPrefs.SetInt("AutoOpenWindow", _autoOpenWindow ? 1 : 0);
        PlayerPrefs.SetInt("DeleteConfirmation", MonoSingleton<GameOptionsManager>.Instance.EnableDeleteConfirmation ? 1 : 0);
        PlayerPrefs.SetInt("EnableTutorial", MonoSingleton<GameOptionsManager>.Instance.EnableTutorial ? 1 : 0);
        PlayerPrefs.SetInt("GridLineSettings", (int)_currentGridLinesSettings);
        PlayerPrefs.SetInt("UseAmPm", _useAmPm ? 1 : 0);

        // These three values reach GameOptionsManager only here, which is why the input setters
        // just update the local fields.
        MonoSingleton<GameOptionsManager>.Instance.AutoSaveInterval = _currentAutoSaveInterval;
        MonoSingleton<GameOptionsManager>.Instance.MaxQuickSaves = _currentMaxQuickSaves;
        MonoSingleton<GameOptionsManager>.Instance.MaxAutoSaves = _currentMaxAutoSaves;
    }

    public void LoadSettings()
    {
        // When nothing is stored, language position 1 is used. The value goes through
        // InitLanguage, which sets the dropdown without firing SetLanguage.
        PlayerPrefsHelpers.LoadInt("LanguageSetting", 1, InitLanguage);
        // FontSetting defaults to 1 and is shown without calling SetFont, which would otherwise
        // trigger a main menu reload.
        PlayerPrefsHelpers.LoadInt("FontSetting", 1, fontDropDown.SetValueWithoutNotify);
        
        LoadGameSettings();

        // Set last so that every listener fired during loading found _loaded false.
        _loaded = true;
    }
    private void InitLanguage(int i)
    {
        // The stored number picks an enum value by its position. That value's name is then looked
        // up among the dropdown options, which may be filtered. An option that is missing gives
        // null, and IndexOf then returns -1.
        var allLanguages = System.Enum.GetValues(typeof(LocalisationSystem.Language)).Cast<LocalisationSystem.Language>().ToList();
        var selectedOption = languageDropdown.options.FirstOrDefault(x => x.text == allLanguages[i].ToString());
        var index = languageDropdown.options.IndexOf(selectedOption);
        languageDropdown.SetValueWithoutNotify(index);
    }
    
    public void LoadGameSettings()
    {
        // The private fields are set directly, because setting .text, .value and .isOn only fires
        // the listeners when the value changes; SaveSettings returns early because _loaded is
        // still false.
        _currentAutoSaveInterval = MonoSingleton<GameOptionsManager>.Instance.AutoSaveInterval;
        _currentMaxQuickSaves = MonoSingleton<GameOptionsManager>.Instance.MaxQuickSaves;
        _currentMaxAutoSaves = MonoSingleton<GameOptionsManager>.Instance.MaxAutoSaves;
        _currentYoinkIntensity = MonoSingleton<GameOptionsManager>.Instance.YoinkIntensity;
        _dayNightEnabled = MonoSingleton<GameOptionsManager>.Instance.EnableDayNight;
        _autoOpenWindow = MonoSingleton<GameOptionsManager>.Instance.AutoOpenWindow;
        _currentGridLinesSettings = MonoSingleton<GameOptionsManager>.Instance.GridLines;
        _useAmPm = MonoSingleton<GameOptionsManager>.Instance.UseAmPm;
        autoSaveInterval.text = MonoSingleton<GameOptionsManager>.Instance.AutoSaveInterval.ToString();
        maxQuickSaves.text = MonoSingleton<GameOptionsManager>.Instance.MaxQuickSaves.ToString();
        maxAutoSaves.text = MonoSingleton<GameOptionsManager>.Instance.MaxAutoSaves.ToString();
        workerYoinkIntensity.value = MonoSingleton<GameOptionsManager>.Instance.YoinkIntensity;
        enableDayNight.isOn = MonoSingleton<GameOptionsManager>.Instance.EnableDayNight;
        autoOpenWindow.isOn = MonoSingleton<GameOptionsManager>.Instance.AutoOpenWindow;
        enableDeleteConfirmation.isOn = MonoSingleton<GameOptionsManager>.Instance.EnableDeleteConfirmation;
        enableTutorial.isOn = MonoSingleton<GameOptionsManager>.Instance.EnableTutorial;
        gridlineSettingsDropdown.value = (int)MonoSingleton<GameOptionsManager>.Instance.GridLines;
        timeFormatDropdown.value = MonoSingleton<GameOptionsManager>.Instance.UseAmPm ? 1 : 0;

        // The sliders are set without notify, so SoundManager's change methods are not called
        // while loading.
        masterVolumeSlider.SetValueWithoutNotify(MonoSingleton<GameOptionsManager>.Instance.MasterVolume);
        musicVolumeSlider.SetValueWithoutNotify(MonoSingleton<GameOptionsManager>.Instance.MusicVolume);
        uiEffectsVolumeSlider.SetValueWithoutNotify(MonoSingleton<GameOptionsManager>.Instance.UISFXVolume);
        stationEffectsVolumeSlider.SetValueWithoutNotify(MonoSingleton<GameOptionsManager>.Instance.StationSFXVolume);
        ambientEffectsVolumeSlider.SetValueWithoutNotify(MonoSingleton<GameOptionsManager>.Instance.AmbientUISFXVolume);
    }
}
