using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The load panel (SaveLoad) as the main menu's and the pause menu's scenes hold it: the profiles view, the saves
    /// view, and the profile and save entry prefabs, templates under the inactive root "LoadPrefabs".
    /// </summary>
    public static class LoadPanel
    {
        public static GameObject Build(Transform parent)
        {
            var panel = Ui.Object("LoadPanel", parent, false);
            var load = panel.AddComponent<SaveLoad>();
            var prefabs = Ui.Object("LoadPrefabs", null, false).transform;
            load.profilesParent = Ui.Object("Profiles", panel.transform);
            load.savesHolder = Ui.Object("Saves", panel.transform, false);
            load.savesParent = Ui.Object("List", load.savesHolder.transform);

            var profile = Ui.Add<ProfileEntry>("Profile", prefabs);
            load.profilesPrefab = profile.gameObject;
            profile.profileNameLabel = Ui.Text("Name", profile.transform, "");
            profile.goldLabel = Ui.Text("Gold", profile.transform, "");
            profile.screenShot = Ui.Add<Image>("Screenshot", profile.transform);
            profile.continueButton = Ui.Button("Continue", profile.transform, "btn_continue");
            profile.savesButton = Ui.Button("Saves", profile.transform, "btn_saves");
            profile.deleteButton = Ui.Button("Delete", profile.transform, "btn_delete");

            var save = Ui.Add<SaveEntry>("Save", prefabs);
            load.savesPrefab = save.gameObject;
            save.FileNameLabel = Ui.Text("Name", save.transform, "");
            save.dateLabel = Ui.Text("Date", save.transform, "");
            save.goldLabel = Ui.Text("Gold", save.transform, "");
            save.loadButton = Ui.Button("Load", save.transform, "btn_load");
            save.deleteButton = Ui.Button("Delete", save.transform, "btn_delete");
            return panel;
        }
    }
}
