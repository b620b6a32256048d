/*
 * Builds the pause menu under the UI canvas: a trigger that points at the menu, then a hidden
 * content object holding the player name, the main buttons, and the options, save, load and
 * milestones panels. Every panel but the main one is created hidden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The pause menu as the UI scene holds it: its trigger on the Menu action, the header, the main buttons, and the
    /// options, save, load and milestones panels.
    /// </summary>
    public static class PauseMenuParts
    {
        public static void Build(Transform canvas)
        {
            var menu = Ui.Add<PauseMenu>("PauseMenu", canvas);
            menu.gameObject.AddComponent<PauseMenuTrigger>().pauseMenu = menu;
            // Everything after this is built under this hidden content, so the pause menu shows
            // nothing until it is turned on.
            menu.contentPanel = Ui.Object("Content", menu.transform, false);
            var content = menu.contentPanel.transform;
            menu.playerName = Ui.Text("PlayerName", content, "");
            menu.mainPanel = Ui.Object("Main", content);
            var main = menu.mainPanel.transform;
            menu.continueButton = Ui.Button("Continue", main, "btn_continue");
            menu.saveGameButton = Ui.Button("SaveGame", main, "btn_save_game");
            menu.loadGameButton = Ui.Button("LoadGame", main, "btn_load_game");
            menu.milestonesButton = Ui.Button("Milestones", main, "btn_milestones");
            menu.optionsButton = Ui.Button("Options", main, "btn_options");
            menu.mainmenuButton = Ui.Button("MainMenu", main, "btn_main_menu");
            menu.quitButton = Ui.Button("Quit", main, "btn_quit");

            menu.optionsPanel = Ui.Object("OptionsPanel", content, false);
            // Both option components go on the same panel object, and the credits go under
            // content, where the main menu uses its own transform.
            MenuParts.Options(menu.optionsPanel.AddComponent<MenuOptions>(), menu.optionsPanel.AddComponent<GraphicOptions>(), content);

            menu.savePanel = Ui.Object("SavePanel", content, false);
            menu.saveNameInput = Ui.Add<TMP_InputField>("SaveName", menu.savePanel.transform);
            menu.saveButton = Ui.Button("Save", menu.savePanel.transform, "btn_save");
            // Save starts non-interactable, alongside an empty name field.
            menu.saveButton.interactable = false;

            menu.loadPanel = LoadPanel.Build(content);

            menu.milestonesPanel = Ui.Object("MilestonesPanel", content, false);
            var scroll = Ui.Add<MilestoneScrollRect>("Scroll", menu.milestonesPanel.transform);
            scroll.content = Ui.Add<RectTransform>("Content", scroll.transform);
            menu.milestonesPanel.AddComponent<MilestoneUIManager>()
                .Set("parent", scroll.content)
                .Set("scroll", scroll)
                .Set("currentCategory", Ui.Text("Category", menu.milestonesPanel.transform, ""));
            // GetComponent finds the manager added just above, so ProgressParts.Milestones runs
            // after its parent, scroll and category fields are set.
            ProgressParts.Milestones(menu.milestonesPanel.GetComponent<MilestoneUIManager>());
        }
    }
}
