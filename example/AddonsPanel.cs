/*
 * Builds the Addons screen under the main menu and fills the fields of a new ModUIManager with the
 * tab buttons, tabs, lists and row templates it creates. The templates for installed-mod rows and
 * downloadable entries are made under a separate scene root rather than under the panel, so they
 * stay out of the visible tree. Build then creates the job overlay at scene root and gives
 * templates to the two managers passed in: four toast kinds go to the toast manager and a yes/no
 * dialog goes to the dialog manager. Only the panel is returned.
 */
using RensaTro.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The main menu's Addons panel (installed mods, Workshop downloads, upload) and what its jobs show: the progress
    /// overlay, the toasts and the confirmation dialog. Prefabs are templates under the inactive root "AddonsPrefabs".
    /// </summary>
    public static class AddonsPanel
    {
        public static GameObject Build(MainMenu menu, ToastManager toasts, ConfirmationDialogManager dialogs)
        {
            // The panel is created with false, like the prefab root, so it starts inactive.
            var panel = Ui.Object("AddonsPanel", menu.transform, false);
            var mods = panel.AddComponent<ModUIManager>();
            // The null parent makes this a scene root of its own, not a child of the panel.
            var prefabs = Ui.Object("AddonsPrefabs", null, false).transform;
            var tabs = Ui.Object("Tabs", panel.transform).transform;
            mods.installedTabButton = Ui.TextButton("Installed", tabs, "Installed");
            mods.downloadTabButton = Ui.TextButton("Download", tabs, "Download");
            mods.uploadTabButton = Ui.TextButton("Upload", tabs, "Upload");

            // Unlike the download and upload tabs, this tab gets no false argument, so it is the
            // one that starts active.
            mods.installedTab = Ui.Object("InstalledTab", panel.transform);
            mods.menuContentPanel = Ui.Object("List", mods.installedTab.transform).transform;
            // The row's texts and toggle are stored in the template's own fields, and Instantiate
            // remaps references to a clone's children, so each copied row points at its own Name,
            // Description, Author, Type and Enabled objects.
            mods.modItemPrefab = Ui.Add<ModItemUI>("Mod", prefabs);
            mods.modItemPrefab.modName = Ui.Text("Name", mods.modItemPrefab.transform, "");
            mods.modItemPrefab.modDescription = Ui.Text("Description", mods.modItemPrefab.transform, "");
            mods.modItemPrefab.modAuthor = Ui.Text("Author", mods.modItemPrefab.transform, "");
            mods.modItemPrefab.modType = Ui.Text("Type", mods.modItemPrefab.transform, "");
            mods.modItemPrefab.toggle = Ui.Add<Toggle>("Enabled", mods.modItemPrefab.transform);

            mods.downloadTab = Ui.Object("DownloadTab", panel.transform, false);
            mods.searchField = Ui.Add<TMP_InputField>("Search", mods.downloadTab.transform);
            mods.SearchButton = Ui.TextButton("SearchButton", mods.downloadTab.transform, "Search");
            // Unlike the templates, this text lives in the download tab itself and is switched off
            // straight away.
            mods.noModsFoundPrefab = Ui.Text("NoMods", mods.downloadTab.transform, "No mods found").gameObject;
            mods.noModsFoundPrefab.SetActive(false);
            mods.downloadableModParent = Ui.Object("List", mods.downloadTab.transform).transform;
            // The manager keeps the entry's GameObject, while the children below are assigned to
            // the DownloadableModUI component on it.
            var entry = Ui.Add<DownloadableModUI>("Entry", prefabs);
            mods.downloadableModPrefab = entry.gameObject;
            entry.title = Ui.Text("Title", entry.transform, "");
            entry.description = Ui.Text("Description", entry.transform, "");
            entry.upvotes = Ui.Text("Upvotes", entry.transform, "");
            entry.downvotes = Ui.Text("Downvotes", entry.transform, "");
            entry.download = Ui.TextButton("Download", entry.transform, "Download");
            entry.edit = Ui.TextButton("Edit", entry.transform, "Edit");
            entry.remove = Ui.TextButton("Remove", entry.transform, "Remove");
            entry.uninstall = Ui.TextButton("Uninstall", entry.transform, "Uninstall");
            entry.upvote = Ui.TextButton("Upvote", entry.transform, "+1");
            entry.downvote = Ui.TextButton("Downvote", entry.transform, "-1");
            entry.preview = Ui.Add<Image>("Preview", entry.transform);
            entry.loadingGameObject = Ui.Text("Loading", entry.transform, "Loading preview").gameObject;

            mods.uploadTab = Ui.Object("UploadTab", panel.transform, false);
            mods.selectModFolderButton = Ui.TextButton("SelectFolder", mods.uploadTab.transform, "Select mod folder");
            // The image button, details and Submit all sit under Step2, so showing or hiding Step2
            // covers them together.
            mods.step2 = Ui.Object("Step2", mods.uploadTab.transform);
            mods.selectImageButton = Ui.TextButton("SelectImage", mods.step2.transform, "Select preview image");
            mods.modDetails = Ui.Object("Details", mods.step2.transform);
            mods.modNameText = Ui.Text("Name", mods.modDetails.transform, "");
            mods.modAuthorText = Ui.Text("Author", mods.modDetails.transform, "");
            mods.modVersionText = Ui.Text("Version", mods.modDetails.transform, "");
            mods.modDescriptionText = Ui.Text("Description", mods.modDetails.transform, "");
            mods.SubmitButton = Ui.TextButton("Submit", mods.step2.transform, "Submit");

            // Without a parent the progress object is a scene root, and its Overlay content starts
            // inactive.
            var progress = Ui.Add<ProgressClass>("Progress");
            progress.content = Ui.Object("Overlay", progress.transform, false);
            progress.progressText = Ui.Text("Text", progress.content.transform, "");

            // Toasts go under the manager itself, which closes the oldest of its children when there are four.
            toasts.Set("parent", toasts.GetComponent<RectTransform>());
            // Each kind gets its own template, stored under the kind's name plus "Prefab"; for
            // example, "warning" gives "warningPrefab". These keys are plain strings, so the
            // compiler does not check them against the manager's members.
            foreach (var type in new[] { "info", "warning", "danger", "milestone" })
                toasts.Set(type + "Prefab", Toast(type, prefabs));

            // The dialog template goes under an inactive "Prefabs" object inside the dialog
            // manager.
            var dialog = Ui.Add<ConfirmationDialog>("Dialog", Ui.Object("Prefabs", dialogs.transform, false).transform);
            dialog.Set("actionText", Ui.Text("Text", dialog.transform, ""));
            // The confirm button plays the sound a dialog is shown with (ConfirmationDialog.Init sets it).
            var confirm = Ui.TextButton("Confirm", dialog.transform, "");
            confirm.gameObject.AddComponent<ButtonSFX>();
            dialog.Set("positiveButton", confirm);
            // Decline gets no ButtonSFX, so only confirming plays a sound. Both labels start
            // empty.
            dialog.Set("negativeButton", Ui.TextButton("Decline", dialog.transform, ""));
            // The manager is given the template's GameObject, not the ConfirmationDialog
            // component.
            dialogs.Set("textConfirmationDialog", dialog.gameObject);
            return panel;
        }

        /// <summary>
        /// Makes one toast template under the prefab root with an empty Text child.
        /// </summary>
        private static GameObject Toast(string name, Transform parent)
        {
            var toast = Ui.Add<Toast>(name, parent);
            toast.Text = Ui.Text("Text", toast.transform, "");
            return toast.gameObject;
        }

    }
}
