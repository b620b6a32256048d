/*
 * Builds the build menu's templates and controllers under the side bar, then puts the radial menu,
 * the area-select box and the worker panel on the canvas. Templates nest: an entry template is
 * stored inside the group template, and the group template goes to the groups controller, so only
 * the groups controller holds a group. The category template goes to the categories controller.
 * The radial menu gets four options, each made by Option, plus a list of four building definitions
 * loaded by asset path.
 */
using System.Collections.Generic;
using RensaTro;
using RensaTro.GridMap.Scripts;
using RensaTro.UI;
using RensaTro.UI.Tooltip;
using UI.BuildingMenu;
using UI.RadialMenu;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The side bar's build menu (category buttons, a group a building, road or decor, the variations panel), the radial
    /// menu, the area-select box and the worker panel. Prefabs are templates under the inactive root "BuildMenuPrefabs".
    /// </summary>
    public static class BuildMenuParts
    {
        public static void Build(Canvas canvas, Transform sideBar)
        {
            // A scene root created with false, so its templates stay inactive and out of the side
            // bar.
            var prefabs = Ui.Object("BuildMenuPrefabs", null, false).transform;
            var menu = Ui.Object("BuildMenu", sideBar).transform;

            var category = Ui.Add<Button>("Category", prefabs);
            category.gameObject.AddComponent<CategoryEntry>();
            Ui.Text("Label", category.transform, "");
            // The controller is given the template's GameObject; the Label child starts empty.
            Ui.Add<CategoryController>("Categories", menu).BuildingEntryGameObject = category.gameObject;

            var entry = Ui.Add<Button>("Entry", prefabs);
            // Border starts inactive (false). The entry template is referenced only through its
            // group template.
            entry.gameObject.AddComponent<BuildingEntry>().Set("border", Ui.Add<Image>("Border", entry.transform, false));
            var group = Ui.Add<Button>("Group", prefabs);
            group.gameObject.AddComponent<GridObjectTooltipTrigger>();
            // Set returns its target, so the three member names can be chained; they are plain
            // strings that the compiler does not check.
            group.gameObject.AddComponent<BuildingGroupEntry>()
                .Set("buildingEntryPrefab", entry.gameObject)
                .Set("border", Ui.Add<Image>("Border", group.transform, false))
                .Set("hasVariations", Ui.Add<Image>("HasVariations", group.transform, false));
            var groups = Ui.Add<BuildingEntryController>("Groups", menu);
            groups.buildingGroupPrefab = group.gameObject;
            // The variations panel and its Content are active objects in the menu, not templates.
            groups.buildingVariationsPanel = Ui.Object("Variations", menu);
            groups.buildingVariationsContent = Ui.Object("Content", groups.buildingVariationsPanel.transform);

            var radialEntry = Ui.Add<RadialMenuEntry>("Option", prefabs);
            radialEntry.icon = Ui.Add<RawImage>("Icon", radialEntry.transform);
            radialEntry.tooltip = radialEntry.gameObject.AddComponent<TextTooltipTrigger>();
            var radial = Ui.Add<RadialMenu>("RadialMenu", canvas.transform);
            radial.entryPrefab = radialEntry.gameObject;
            // These casts throw InvalidCastException if the object has no RectTransform.
            radial._transform = (RectTransform)radial.transform;
            radial._canvas = canvas;
            // By position: delete and move (dropped for the buildings listed below), a new route, open.
            radial.Options = new List<RadialMenuOption>
            {
                Option("radial_menu_delete", radial.DeleteBuilding),
                Option("radial_menu_move", radial.MoveBuilding),
                Option("radial_menu_route", () => radial.CreateRouteForBuilding(null)),
                Option("radial_menu_open", radial.OpenBuilding)
            };
            // These are the four definitions that the delete and move options are dropped for.
            radial.Set("buildingsThatCantBeDeletedOrMoved", new List<BuildingDefinition>
            {
                Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/ArchitectAtelierAbandoned.asset"),
                Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/BazaarAbandoned.asset"),
                Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/GondolaAbandoned.asset"),
                Ui.Asset<BuildingDefinition>("Assets/Adressables/Buildings/HarborAbandoned.asset")
            });

            var selection = Ui.Add<SelectionBox>("SelectionBox", canvas.transform);
            selection.selectionBox = (RectTransform)Ui.Object("Box", selection.gameObject.transform).transform;
            // This is SelectionBox's own transform field, set to the canvas rect. A component's
            // own transform cannot be assigned in Unity.
            selection.transform = (RectTransform)canvas.transform;
            selection.selectionBoxImage = selection.selectionBox.gameObject.AddComponent<Image>();
            // The box image starts disabled, so nothing shows until a selection turns it on.
            selection.selectionBoxImage.enabled = false;

            var worker = Ui.Add<WorkerAttributeUI>("WorkerPanel", canvas.transform);
            // Content starts inactive, while the WorkerPanel object itself is active.
            worker.content = Ui.Object("Content", worker.transform, false);
            worker.NameField = Ui.Text("Name", worker.content.transform, "");
            worker.ageField = Ui.Text("Age", worker.content.transform, "");
            worker.genderField = Ui.Text("Gender", worker.content.transform, "");
            worker.interestsField = Ui.Text("Interests", worker.content.transform, "");
            worker.favoriteAnimalField = Ui.Text("FavoriteAnimal", worker.content.transform, "");
            worker.closeButton = Ui.Add<Button>("Close", worker.content.transform);
            worker.bootButton = Ui.Add<Button>("Boot", worker.content.transform);
            worker.bootTooltip = worker.bootButton.gameObject.AddComponent<TextTooltipTrigger>();
        }

        /// <summary>
        /// Each option gets a new UnityEvent with the given action as its only listener, its key as
        /// name and white as colour; for example, "radial_menu_move" calls radial.MoveBuilding.
        /// </summary>
        private static RadialMenuOption Option(string key, UnityAction action)
        {
            var option = new RadialMenuOption { name = key, color = Color.white, action = new UnityEvent() };
            option.action.AddListener(action);
            return option;
        }
    }
}
