/*
 * Shows one Steam Workshop search result as a UI card with title, description, vote counts, a
 * preview image and action buttons. Init fills the text, wires every button, hides the preview
 * behind the loading object and starts a coroutine that fetches the preview image.
 * SetActionsAvailableForUser decides which buttons show, and it runs again after a download or
 * uninstall so the buttons follow the install state. Uninstalling deletes a folder named after the
 * mod title under a Mods folder beside the game data, but only when the resolved path stays inside
 * that Mods folder.
 */
using SFB;
using Steamworks.Ugc;
using System.Collections;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class DownloadableModUI : MonoBehaviour
{
    public TMP_Text title;
    public TMP_Text description;
    public TMP_Text upvotes;
    public TMP_Text downvotes;
    public Button download;
    public Button edit;
    public Button remove;
    public Button uninstall;
    public Button upvote;
    public Button downvote;

    public Image preview;
    public GameObject loadingGameObject;
    /// <summary>
    /// The Workshop entry passed to Init; the download, remove, uninstall and button-state methods
    /// all act on it.
    /// </summary>
    private Item mod;

    internal void Init(Item entry)
    {
        mod = entry;
        title.SetText(entry.Title);
        description.SetText(entry.Description);
        upvotes.SetText(entry.VotesUp.ToString());
        downvotes.SetText(entry.VotesDown.ToString());

        download.onClick.AddListener(new UnityEngine.Events.UnityAction(DownloadMod));
        edit.onClick.AddListener(new UnityEngine.Events.UnityAction(EditMod));
        // RemoveMod is handed over as the confirm callback, so the delete runs only after the
        // translated confirmation dialog.
        remove.RegisterWithConfirmationDialog("lbl_addons_confirm_delete".Translate(), RemoveMod, null, "", "");
        uninstall.onClick.AddListener(new UnityEngine.Events.UnityAction(UninstallMod));

        upvote.onClick.AddListener(async () => await entry.Vote(true));
        downvote.onClick.AddListener(async () => await entry.Vote(false));

        // The loading object stays visible until DownloadImage succeeds.
        loadingGameObject.SetActive(true);
        preview.gameObject.SetActive(false);

        SetActionsAvailableForUser(entry);

        StartCoroutine(DownloadImage(entry.PreviewImageUrl));
    }

    private IEnumerator DownloadImage(string MediaUrl)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(MediaUrl);
        yield return request.SendWebRequest();

        // On a network or HTTP error the error is only logged, so the loading object stays shown
        // and the preview stays hidden.
        if (request.isNetworkError || request.isHttpError)
            Debug.Log(request.error);
        else
        {
            Texture2D texture2D = ((DownloadHandlerTexture)request.downloadHandler).texture;
            Sprite sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(texture2D.width / 2, texture2D.height / 2));
            preview.overrideSprite = sprite;
            loadingGameObject.SetActive(false);
            preview.gameObject.SetActive(true);
        }
    }

    private void SetActionsAvailableForUser(Item mod)
    {
        var isPlayerCreator = SteamManager.Instance.IsPlayerCreatorOfMod(mod);
        var isModInstalled = SteamManager.Instance.IsModInstalled(mod);

        // Edit is hidden in every case.
        edit.gameObject.SetActive(false);
        remove.gameObject.SetActive(isPlayerCreator);
        // Download and uninstall are mutually exclusive: exactly one of them shows, depending on
        // the install state.
        download.gameObject.SetActive(!isModInstalled);
        uninstall.gameObject.SetActive(isModInstalled);
    }

    private void EditMod() => print("TODO");
    private async void RemoveMod() => await SteamManager.Instance.DeleteMod(mod);
    private void DownloadMod()
    {
        SteamManager.Instance.DownloadMod(mod);
        // Re-evaluates the buttons from whatever IsModInstalled reports right after the download
        // request.
        SetActionsAvailableForUser(mod);
    }
    private void UninstallMod()
    {
        // The Mods folder sits beside Application.dataPath. For example, a dataPath of
        // "/Game/Game_Data" gives "/Game/Mods".
        string modsPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Application.dataPath), "Mods"));
        // GetFullPath resolves ".." segments in the title. A title of "../x" resolves to
        // "/Game/x", which the check below rejects.
        string directoryPath = Path.GetFullPath(Path.Combine(modsPath, mod.Title));

        if (!IsInsideFolder(modsPath, directoryPath))
            return;

        if (!Directory.Exists(directoryPath))
            return;

        // Deletes recursively, then refreshes the buttons so download shows again.
        Directory.Delete(directoryPath, true);
        SetActionsAvailableForUser(mod);
    }

    private static bool IsInsideFolder(string baseFolder, string path)
    {
        // Trimming and then adding one separator turns both "/Game/Mods" and "/Game/Mods/" into
        // "/Game/Mods/". This keeps a sibling such as "/Game/ModsExtra" from matching. The length
        // test rejects the Mods folder itself, and the comparison is ordinal, so it is
        // case-sensitive.
        string basePrefix = baseFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return path.Length > basePrefix.Length && path.StartsWith(basePrefix, System.StringComparison.Ordinal);
    }
}
