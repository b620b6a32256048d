/*
 * Fills parts of HUD objects already in the scene: the worker panel gets an inventory view, a
 * route summary copied from a prefab and a next-target image with a tooltip, and the game-over
 * panel gets a title and a statistics block.
 */
using RensaTro;
using RensaTro.UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The worker panel's inventory, route and next-target parts, and the game-over panel's statistics. The building
    /// windows, the route editor and their parts are prefabs under assets/Adressables/Prefabs/UI.
    /// </summary>
    public static class ProductionParts
    {
        public static void Build(UIManager ui)
        {
            // Needs a WorkerAttributeUI in the scene; everything new here goes under its content.
            var worker = Object.FindObjectOfType<WorkerAttributeUI>();
            var content = worker.content.transform;
            var inventory = Ui.Add<InventoryVisualizer>("Inventory", content);
            // Inventory slots spawn under the visualizer's own object.
            inventory.inventorySpawnParent = inventory.gameObject;
            inventory.inventorySpawnPrefab = Ui.Asset<GameObject>("Assets/Adressables/Prefabs/UI/InventorySlot.prefab");
            worker.inventoryVisualizer = inventory;
            var route = Object.Instantiate(Ui.Asset<GameObject>("Assets/Adressables/Prefabs/UI/RouteSummary.prefab"), content);
            // Renamed because Instantiate names the copy with a (Clone) suffix.
            route.name = "Route";
            worker.routeSummary = route.GetComponent<RouteSummary>();
            worker.nextTargetParent = Ui.Object("NextTarget", content);
            worker.nextTargetImage = worker.nextTargetParent.AddComponent<Image>();
            worker.nextTargetTooltip = worker.nextTargetParent.AddComponent<TextTooltipTrigger>();

            ui.gameOverPanel.AddComponent<Image>().enabled = false;
            Ui.Label("Title", ui.gameOverPanel.transform, "lbl_game_over");
            var stats = Ui.Add<GameOverStats>("Stats", ui.gameOverPanel.transform);
            // Each Set fills the field of that name with a new, empty text object under the stats.
            stats.Set("totalGoldEarned", Ui.Text("GoldEarned", stats.transform, ""))
                .Set("totalWorkstations", Ui.Text("Workstations", stats.transform, ""))
                .Set("totalRoadsPlaced", Ui.Text("Roads", stats.transform, ""))
                .Set("bestFactionRelation", Ui.Text("BestFaction", stats.transform, ""))
                .Set("worstFactionRelation", Ui.Text("WorstFaction", stats.transform, ""));
        }
    }
}
