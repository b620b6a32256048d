/*
 * Shows a full-screen loading overlay with a random background, rotating localised tips and a
 * weighted progress bar, plus an error window with buttons to return to the main menu or open the
 * log folder. ShowLoadingScreen resets progress, activates the overlay and its camera, and starts
 * two coroutines that run only while the overlay is active. Loaders push progress through the
 * three Update*Progress methods. The loading music starts on the next Update after showing.
 * HideLoadingScreen ends the coroutine loops by deactivating the overlay and starts the level
 * playlist if one exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using RensaTro;
using RensaTro.Audio;
using RensaTro.UI.Tooltip;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class LoadingScreenManager : MonoSingleton<LoadingScreenManager>
{
    [Header("Content")]
    public Sprite[] backgrounds;
    public string[] tipKeys;
    public float tipDuration = 3f;

    public ClipInfo[] loadingScreenClips;
    public bool IsActive { get; set; }

    [Header("Setup")]
    public GameObject loadingScreen;
    public GameObject camera;
    public Image backgroundImage;
    public TextMeshProUGUI progressText;
    public TextMeshProUGUI tipsText;
    public CanvasGroup alphaCanvas;
    public Slider bar;

    private float _totalSceneProgress;
    private float _gridProgress;
    private float _worldProgress;
    private float _scenesProgress;

    [Space]
    [Header("Setup")]
    public Button mainMenuButton;
    public Button logsButton;
    public TMP_Text errorText;
    public GameObject errorWindow;

    private bool _shouldChange;

    void Start()
    {
        // Registers itself as the singleton and keeps both this object and the overlay's parent
        // alive across scene loads.
        MonoSingleton<LoadingScreenManager>.Instance = this;

        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(loadingScreen.transform.parent);

        loadingScreen.gameObject.SetActive(false);

        mainMenuButton.onClick.AddListener(() =>
        {
            MonoSingleton<FISceneManager>.Instance.CallLoadMainMenu();
        });

        logsButton.onClick.AddListener(OpenLogs);
    }

    private void OpenLogs()
    {
        var assetPath = Path.GetDirectoryName(UnityEngine.Application.dataPath);
        assetPath = Path.Combine(assetPath, "Logs");

        // Turns forward slashes into backslashes and drops a trailing separator before passing the
        // path to Windows Explorer.
        assetPath = assetPath.Replace("/", "\\").TrimEnd('\\', '/');

        Process.Start("explorer.exe", assetPath);
    }

    void Update()
    {
        // ShowLoadingScreen sets this flag; music starts only if the screen was not already marked
        // active, so showing it again does not restart the music.
        if (_shouldChange)
        {
            if (!IsActive)
            {

                MonoSingleton<SoundManager>.Instance.PlayMusicInstant(loadingScreenClips, true);
            }
            IsActive = true;
            _shouldChange = false;
        }
    }

    public void ShowLoadingScreen()
    {
        // When the overlay is already visible, returns without resetting progress or starting
        // duplicate coroutines.
        if (loadingScreen.activeInHierarchy)
        {
            return;
        }

        _gridProgress = 0;
        _worldProgress = 0;
        _scenesProgress = 0;

        backgroundImage.sprite = backgrounds[Random.Range(0, backgrounds.Length)];

        loadingScreen.gameObject.SetActive(true);
        camera.gameObject.SetActive(true);

        errorWindow.SetActive(false);

        StartCoroutine(GetTotalLoadProgress());
        StartCoroutine(GenerateTips());

        TooltipManager.HideAll();

        _shouldChange = true;
    }

    public IEnumerator GetTotalLoadProgress()
    {
        while (loadingScreen.activeInHierarchy)
        {
            // The weights sum to 1: scenes 1, grid 0.5 and world 0.25 give 0.1 + 0.05 + 0.2 =
            // 0.35.
            _totalSceneProgress = 0.1f * _scenesProgress + 0.1f * _gridProgress + 0.8f * _worldProgress;
            bar.value = _totalSceneProgress;
            yield return null;
        }
    }

    public void UpdateSceneProgress(int scenesLoaded, int maxScenes, float progress)
    {
        // Counts the partly loaded scene: 1 loaded, halfway through the next, of 4 gives 0.375.
        _scenesProgress = (scenesLoaded + progress) / maxScenes;
    }

    public void UpdateGridProgress(int amountLoaded, int itemsToLoad)
    {
        _gridProgress = ((float)amountLoaded / (float)itemsToLoad);
    }

    public void UpdateWorldProgress(int chunksLoaded, int dataAmountCreated, int itemsToLoad)
    {
        // Chunks weigh 0.6 and created data 0.4: 50 chunks and 25 data of 100 give 0.4.
        _worldProgress = (0.6f * chunksLoaded + 0.4f * dataAmountCreated) / itemsToLoad;
    }

    public void HideLoadingScreen()
    {
        IsActive = false;
        loadingScreen.gameObject.SetActive(false);
        camera.gameObject.SetActive(false);

        if (LevelPlaylist.Instance != null)
        {
            LevelPlaylist.Instance.StartPlaying();
        }
    }

    private IEnumerator GenerateTips()
    {
        // Starts at a random tip, then walks the array in order and wraps around with the modulo.
        int tipCount = UnityEngine.Random.Range(0, tipKeys.Length);

        tipsText.SetText(LocalisationSystem.GetLocalisedValue(tipKeys[tipCount]));

        while (loadingScreen.activeInHierarchy)
        {
            // Realtime waits and tweens that ignore the time scale keep the tips rotating even
            // when the game's time scale is zero.
            yield return new WaitForSecondsRealtime(tipDuration);

            LeanTween.alphaCanvas(alphaCanvas, 0f, 0.5f).setIgnoreTimeScale(true);

            tipCount = (tipCount + 1) % tipKeys.Length;

            tipsText.SetText(LocalisationSystem.GetLocalisedValue(tipKeys[tipCount]));
            LeanTween.alphaCanvas(alphaCanvas, 1f, 0.5f).setIgnoreTimeScale(true);
        }
    }

    public void SetProgressText(string text)
    {
        progressText.SetText(text);
    }

    public void ShowError(string text)
    {
        errorText.SetText(text);
        errorWindow.SetActive(true);
    }

    void OnDestroy()
    {
        mainMenuButton.onClick.RemoveAllListeners();
        logsButton.onClick.RemoveAllListeners();
    }
}
