/*
 * Fills a game-over panel's text fields with run totals each time the component is enabled,
 * reading from singleton managers and the building grid, then shows the parent's image.
 */
using System.Linq;
using ModCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameOverStats : MonoBehaviour
{
    [SerializeField] private TMP_Text totalGoldEarned;
    [SerializeField] private TMP_Text totalWorkstations;
    [SerializeField] private TMP_Text totalRoadsPlaced;
    [SerializeField] private TMP_Text bestFactionRelation;
    [SerializeField] private TMP_Text worstFactionRelation;

    void OnEnable()
    {
        totalGoldEarned.SetText($"<sprite=0> {MonoSingleton<ItemStatsManager>.Instance.GetGoldStat(BuyHistoryType.Sell)}");
        // Counts only buildings whose definition is not decor; the cast throws if a definition is
        // not an IBuildingDefinition.
        totalWorkstations.SetText($"{GridManager.GridBuilder.grid.GetAllGridObjectsBuildingsEnumerable().Count(x => !((IBuildingDefinition)(object)x.GridTypeDefinition).IsDecor)}"); 
        totalRoadsPlaced.SetText($"{GridManager.GridBuilder.grid.GetAllGridObjectsRoadsEnumerable().Count()}");
        bestFactionRelation.SetText($"{MonoSingleton<FactionManager>.Instance.GetBestFactionRelation().name}");
        worstFactionRelation.SetText($"{MonoSingleton<FactionManager>.Instance.GetWorstFactionRelation().name}");

        // Runs last, so any exception above leaves the image hidden.
        transform.parent.GetComponent<Image>().enabled = true;
    }
}
