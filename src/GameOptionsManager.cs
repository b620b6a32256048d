/*
 * Holds the current game options and the user's settings for one session. LoadGameSettings reads
 * every setting from PlayerPrefs, with a default for each, through PlayerPrefsHelpers. It sends
 * the volumes to SoundManager and applies vsync. A _loaded flag makes it run once, until
 * ReloadGameSettings clears the flag. Three setters act right away: EnableVsync changes
 * QualitySettings, EnableTutorial forwards to TutorialManager, and GridLines shows or hides the
 * world grid. The last two do nothing more when scene build index 1 is active or their target
 * instance is missing. The other properties only store values for other code to read.
 */
using RensaTro;
using RensaTro.Audio;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using static PlayerPrefsHelpers;


public class GameOptionsManager : MonoSingleton<GameOptionsManager>
{
    /// <summary>
    /// LoadGameOptions swaps this whole object out, so keeping a reference to the old one gives
    /// stale options.
    /// </summary>
    public GameOptions Options { get; private set; } = new GameOptions();

    public bool HasFailed { get; set; } = false;
    public float AutoSaveInterval { get; set; }
    public float YoinkIntensity { get; set; }
    public int MaxAutoSaves { get; set; }
    public int MaxQuickSaves { get; set; }
    public bool EnableDayNight { get; set; }
    public bool UseAmPm { get; set; }
    public bool AutoOpenWindow { get; set; }
    public bool EnableDeleteConfirmation { get; set; }
    
    private bool _enableTutorial = false;
    public bool EnableTutorial { 
        get
        {
            return _enableTutorial;
        }
        set
        {
            _enableTutorial = value;
            
            // Dont apply settings in the race scene if the tutoiral managers is already loaded (because theres no world manager)
            if (SceneManager.GetActiveScene().buildIndex == 1 || TutorialManager.Instance is null) return;
            TutorialManager.Instance.SetEnabled(value);
        }
    }
    public bool EnableAnimations { get; set; }
    public bool EnableParticles { get; set; }
    public bool EnableWeatherEffects { get; set; }
    private bool _enableVsync = false;
    public bool EnableVsync
    {
        get => _enableVsync;
        set
        {
            // A vSyncCount of 1 waits for every vertical blank, and 0 turns vsync off.
            QualitySettings.vSyncCount = value ? 1 : 0;
            _enableVsync = value;
        }
    }
    public float MasterVolume { get; set; }
    public float UISFXVolume { get; set; }
    public float StationSFXVolume { get; set; }
    public float AmbientUISFXVolume { get; set; }
    public float MusicVolume { get; set; }

    /// <summary>
    /// AUTO is the default before any settings are loaded.
    /// </summary>
    private GridLineSettings _gridLines = GridLineSettings.AUTO;
    public GridLineSettings GridLines
    {
        get => _gridLines;
        set
        {
            _gridLines = value;
            
            // Dont apply settings in the race scene if the gridlines are already loaded (because theres no world manager)
            if (SceneManager.GetActiveScene().buildIndex == 1 || World.Instance is null) return;
            
            // PERMANENT forces the grid on and DISABLED forces it off. AUTO sets the grid from the
            // current state: it is shown while a building or road is being placed and hidden
            // otherwise. If there is no GridBuilder, AUTO changes nothing.
            if (value == GridLineSettings.PERMANENT)
            {
                World.Instance.ShowGrid(forceGridOn: true);
            } else if (value == GridLineSettings.DISABLED)
            {
                World.Instance.HideGrid(forceGridOff: true);
            } else if (value == GridLineSettings.AUTO)
            {
                // auto
                if (GridManager.GridBuilder != null && GridManager.GridBuilder.IsPlacingBuildingOrRoad())
                {
                    World.Instance.ShowGrid(forceGridOn: true);
                } else if(GridManager.GridBuilder != null)
                {
                    World.Instance.HideGrid(forceGridOff: true);
                }
            }
        }
    }
    /// <summary>
    /// Guards LoadGameSettings so repeated calls do not read PlayerPrefs again or re-apply side
    /// effects.
    /// </summary>
    private bool _loaded = false;

    public void ReloadGameSettings()
    {
        // Clearing the flag first is what makes LoadGameSettings run again and not return at once.
        _loaded = false;
        LoadGameSettings();
    }

    /// <summary>
    /// Replaces Options outright and logs the seed it carries.
    /// </summary>
    public void LoadGameOptions(GameOptions options)
    {
        Options = options;
        Debug.Log("Used seed = " + options.Seed);
    }

    public void LoadGameSettings()
    {
        if (_loaded)
            return;

        // Each call reads one PlayerPrefs key and uses the default after it when the key is
        // missing, for example 300 for AutoSaveInterval.
        AutoSaveInterval = LoadFloat("AutoSaveInterval", 300);
        MaxQuickSaves = LoadInt("MaxQuickSaves", 5);
        MaxAutoSaves = LoadInt("MaxAutoSaves", 5);
        // Assigning through the property also sets QualitySettings.vSyncCount.
        EnableVsync = LoadBool("VsyncEnabled", false);
        EnableDayNight = LoadBool("DayNightEnabled", false);
        EnableParticles = LoadBool("ParticlesEnabled", true);
        EnableAnimations = LoadBool("AnimationsEnabled", true);
        EnableWeatherEffects = LoadBool("WeatherEffects", true);
		// Stored as an int and cast back to the enum, so the numeric values of GridLineSettings
		// must stay the same. The setter also updates the grid's visibility right away.
		GridLines = (GridLineSettings)LoadInt("GridLineSettings", (int)GridLineSettings.AUTO);
		YoinkIntensity = LoadFloat("WorkerYoinkIntensity", 3f);
		AutoOpenWindow = LoadBool("AutoOpenWindow", false);
        EnableDeleteConfirmation = LoadBool("DeleteConfirmation", true);
        // This assignment goes through the setter, so it can call TutorialManager.SetEnabled.
        EnableTutorial = LoadBool("EnableTutorial", true);
        UseAmPm = LoadBool("UseAmPm", false);
        
		MusicVolume = LoadFloat("MusicVolume", 0.5f);
        UISFXVolume = LoadFloat("UIEffectsVolume", 0.5f);
        StationSFXVolume = LoadFloat("StationEffectsVolume", 0.5f);
        AmbientUISFXVolume = LoadFloat("AmbientEffectsVolume", 0.5f);
        MasterVolume = LoadFloat("MasterVolume", 0.5f);
        
        // Volumes take effect only through these calls. Changing a volume property later does not
        // reach SoundManager by itself.
        MonoSingleton<SoundManager>.Instance.ChangeEffectVolume(UISFXVolume);
        MonoSingleton<SoundManager>.Instance.ChangeAmbientEffectVolume(AmbientUISFXVolume);
        MonoSingleton<SoundManager>.Instance.ChangeMasterVolume(MasterVolume);
        MonoSingleton<SoundManager>.Instance.ChangeMusicVolume(MusicVolume);
        
        // Sets vSyncCount from the loaded flag again, the same value the EnableVsync setter
        // already applied.
        QualitySettings.vSyncCount = GameOptionsManager.Instance.EnableVsync ? 1 : 0;
        
        // Set only at the end, so if any earlier step throws, the next call starts the load over.
        _loaded = true;
    }
    
}
