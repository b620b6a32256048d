/*
 * Drives a mod menu with installed, download and upload tabs. The installed list gets one
 * ModItemUI per mod that ModManager reports, kept in step through the ModFound and ModRemoved
 * events while a coroutine calls Refresh every two seconds. The download tab clears the old cards,
 * searches Steam for the first page of results and creates a card per entry, or shows a
 * placeholder. Uploading is ordered: choosing a folder reads its .info file and reveals step 2,
 * choosing an image enables Submit, and Submit uploads using the stored info, folder and image
 * path. OnDestroy unsubscribes and stops coroutines.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using SFB;
using Steamworks.Ugc;
using Steamworks;
using TMPro;
using ModTool;
using ModTool.Shared;

public class ModUIManager : MonoBehaviour
{
    #region Mod Downloading

    public Transform menuContentPanel;
    public ModItemUI modItemPrefab;
    /// <summary>
    /// Maps each installed Mod to its row, so OnModRemoved can find the row and destroy it.
    /// </summary>
    private Dictionary<Mod, ModItemUI> modItems;

    public Button installedTabButton;
    public Button downloadTabButton;
    public Button uploadTabButton;
    public GameObject installedTab;
    public GameObject downloadTab;
    public GameObject uploadTab;
    private List<GameObject> allTabs;

    [Space]
    [Header("Downloading")]
    public GameObject downloadableModPrefab;
    public Transform downloadableModParent;
    public TMP_InputField searchField;
    public Button SearchButton;
    public GameObject noModsFoundPrefab;

    #endregion

    #region Mod Uploading

    [Space]
    [Header("Uploading")]

    private string modFolder;
    private string imagePath;

    public Button selectModFolderButton;
    public Button selectImageButton;
    public Button SubmitButton;

    public GameObject step2;

    public GameObject modDetails;
    public ModInfo modInfo;
    public TMP_Text modNameText;
    public TMP_Text modAuthorText;
    public TMP_Text modVersionText;
    public TMP_Text modDescriptionText;
    #endregion

    private void Start()
    {
        modItems = new Dictionary<Mod, ModItemUI>();
        // Mods loaded before this object started are added first, because their ModFound events
        // have already fired. Add throws if the same Mod is reported twice, so each Mod must
        // arrive only once.
        foreach (var mod in ModManager.mods)
            OnModFound(mod);
        
        ModManager.ModFound += OnModFound;
        ModManager.ModRemoved += OnModRemoved;
        // Subscribing before this Refresh means any mod it finds goes through OnModFound.
        ModManager.Refresh();

        StartCoroutine(AutoRefresh(2));

        // Keeps the application updating, including the refresh coroutine and pending awaits,
        // while its window is unfocused.
        Application.runInBackground = true;

        allTabs = new List<GameObject>() { installedTab, downloadTab , uploadTab };

        modDetails.SetActive(false);
        step2.SetActive(false);
        // Disabling the Button component blocks clicks until SelectImage enables it.
        SubmitButton.enabled = false;

        installedTabButton.RegisterTab(installedTab, allTabs);
        // Opening the download tab runs a search straight away, using the current search text.
        downloadTabButton.RegisterTabWithAction(downloadTab, allTabs, ShowList);
        uploadTabButton.RegisterTab(uploadTab, allTabs);
        selectModFolderButton.onClick.AddListener(new UnityEngine.Events.UnityAction(SelectFolder));
        selectImageButton.onClick.AddListener(new UnityEngine.Events.UnityAction(SelectImage));
        SubmitButton.onClick.AddListener(new UnityEngine.Events.UnityAction(SubmitMod));
        SearchButton.onClick.AddListener(new UnityEngine.Events.UnityAction(ShowList));
    }

    private async void ShowList()
    {
        // Destroy is deferred to the end of the frame, so the old cards remain until then.
        foreach (Transform tran in downloadableModParent)
            Destroy(tran.gameObject);

        ProgressClass.Instance.ShowLoading(null);
        // Only the first result page is requested.
        Steamworks.Ugc.ResultPage? res = await SteamManager.Instance.SearchMods(new WorkshopSearchOptions(searchField.text), 1);
        PopulateUI(res);
        ProgressClass.Instance.HideLoading();
    }

    private void PopulateUI(Steamworks.Ugc.ResultPage? res)
    {
        // A missing result page and an empty page both fall through to the placeholder.
        if (res.HasValue && res.Value.Entries.Any())
        {
            foreach (Steamworks.Ugc.Item entry in res.Value.Entries)
            {
                noModsFoundPrefab.SetActive(false);

                var item = Instantiate(downloadableModPrefab, downloadableModParent);
                item.GetComponent<DownloadableModUI>().Init(entry);
            }
        }
        else
        {
            noModsFoundPrefab.SetActive(true);
        }
    }

    /// <summary>
    /// Name and description come from the .info data read in SelectFolder. The image path comes
    /// from SelectImage.
    /// </summary>
    private async void SubmitMod() => await SteamManager.Instance.UploadMod(modInfo.name, modInfo.description, modFolder, imagePath);

    private void SelectImage()
    {
        var extensionList = new[]
        {
            new ExtensionFilter("Image Files", "jpg", "jpeg"),
        };
        // Multi-select is off, so at most one path comes back; cancelling gives an empty array.
        var paths = StandaloneFileBrowser.OpenFilePanel("Select Image", "", extensionList, false);
        if (paths.Length == 0)
            return;

        imagePath = paths[0];
        print(imagePath);

        SubmitButton.enabled = true;
        modDetails.SetActive(true);
    }

    private void SelectFolder()
    {
        try
        {
            var paths = StandaloneFileBrowser.OpenFolderPanel("Select Folder", "", false);
            if (paths.Length == 0)
                return;
            
            string folder = paths[0];
            print(folder);

            // The info file takes its name from the last path segment. For "C:\Mods\MyMod" the
            // file read is "C:\Mods\MyMod\MyMod.info". A trailing separator would give an empty
            // name.
            string modName = folder.Split(Path.DirectorySeparatorChar).Last();
            var modInfoJson = JsonUtility.FromJson<ModInfo>(File.ReadAllText(Path.Combine(folder, modName + ".info")));
            if (modInfoJson == null)
            {
                print("couldn't set mod");
                return;
            }
            WriteModInfo(modInfoJson);
            // The folder is stored, and step 2 shown, only after the info file has parsed.
            modFolder = folder;
            step2.SetActive(true);
        }
        catch (System.Exception)
        {
            print("couldn't set mod");
        }
    }

    private void WriteModInfo(ModInfo json)
    {
        modInfo = json;
        modNameText.SetText(json.name);
        modAuthorText.SetText(json.author);
        modVersionText.SetText(json.version);
        modDescriptionText.SetText(json.description);
    }

    private static IEnumerator AutoRefresh(float seconds)
    {
        // Loops until the owning object stops its coroutines in OnDestroy or is destroyed.
        while (true)
        {
            ModManager.Refresh();
            yield return new WaitForSeconds(seconds);
        }
    }

    private void OnModFound(Mod mod)
    {
        ModItemUI item = Instantiate(modItemPrefab, menuContentPanel);
        item.Initialize(mod);
        modItems.Add(mod, item);
    }

    private void OnModRemoved(Mod mod)
    {
        // A Mod that has no row is ignored.
        if (!modItems.TryGetValue(mod, out ModItemUI item))
            return;

        modItems.Remove(mod);
        Destroy(item.gameObject);
    }

    private void OnDestroy()
    {
        // ModManager's events are reached through the type, so they outlive this object.
        // Unsubscribing stops them from calling handlers on a destroyed component.
        ModManager.ModFound -= OnModFound;
        ModManager.ModRemoved -= OnModRemoved;
        StopAllCoroutines();
    }
}
