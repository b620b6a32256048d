/*
 * Shows production and profit figures for the building linked to the owning drag window.
 * UpdateVisuals pulls stats for that building over timeframe from ItemStatsManager and writes them
 * into text fields. It then works out per-tick output, worker cost, revenue and profit from the
 * building, DayNightManager, WorkerManager and EconomyService. It runs on enable, on every Tick
 * and whenever BuildingStatChanged reports this building's id. When there are no stats, the
 * noStatsYet object is shown instead.
 */
using System;
using RensaTro;
using RensaTro.Buildings;
using TMPro;
using UnityEngine;
using Economy;

public class BuildingStatsVisualizer : MonoBehaviour
{
    /// <summary>
    /// Passed unchanged to ItemStatsManager.GetStatsForBuilding, which supplies
    /// ItemsCreatedInTimeframe.
    /// </summary>
    [SerializeField]
    private int timeframe = 3600;
    [SerializeField]
    private DragWindow window;
    [SerializeField]
    private TMP_Text totalGoldEarned;
    [SerializeField]
    private TMP_Text goldEarnedForCurrentItem;
    
    [SerializeField] 
    private TMP_Text averageTicksToCreateCurrentItem;
    [SerializeField]
    private TMP_Text itemsCreated;
    [SerializeField]
    private TMP_Text itemsCreatedForSelectedRecipe;
    [SerializeField]
    private TMP_Text itemsCreatedInTimeframe;
    [SerializeField]
    private TMP_Text workersVisited;

    [SerializeField]
    private TMP_Text itemsPerTick;
    [SerializeField]
    private TMP_Text expectedGoldPerTick;
    [SerializeField]
    private TMP_Text workerCostPerTick;
    [SerializeField]
    private TMP_Text expectedProfitPerTick;


    [SerializeField]
    private GameObject noStatsYet;
    private Guid buildingId;

    private void OnTick(object sender, EventArgs eventArgs)
    {
        UpdateVisuals();
    }

    private void UpdateVisuals()
    {
        var statsForBuilding = MonoSingleton<ItemStatsManager>.Instance.GetStatsForBuilding(buildingId, timeframe);
        if (statsForBuilding != null)
        {
            SetText(totalGoldEarned, statsForBuilding.TotalGoldEarned, true, true);
            SetText(goldEarnedForCurrentItem, statsForBuilding.TotalGoldEarnedForSelectedItem, true, true);
            SetText(itemsCreated, statsForBuilding.ItemsCreated, false, false);
            SetText(itemsCreatedForSelectedRecipe, statsForBuilding.ItemsCreatedForSelectedItem, false, false);
            SetText(itemsCreatedInTimeframe, statsForBuilding.ItemsCreatedInTimeframe, false, false);
            SetText(workersVisited, statsForBuilding.WorkersVisited, false, false);
            SetText(averageTicksToCreateCurrentItem, statsForBuilding.AverageTicksToCreate, false, false);

            var building = GridManager.GridBuilder.GetBuildingGridObjectForId(buildingId).Instance.GetComponent<BaseBuilding>();
            if(building.GeneratesItems)
            {
                // For item-generating buildings, the per-selected-item rows are hidden by
                // deactivating their parent objects; this method never reactivates them.
                goldEarnedForCurrentItem.transform.parent.gameObject.SetActive(false);
                itemsCreatedForSelectedRecipe.transform.parent.gameObject.SetActive(false);
            }

            var ticksPerMinute = (float)MonoSingleton<DayNightManager>.Instance.TargetDayLength * 60;

            // Cost per tick is (workers on route plus arrived workers) times workerDayWage over
            // TargetDayLength times 60. For example, 2 on route, 1 arrived, wage 60 and
            // TargetDayLength 10 give 3 × 60 / 600 = 0.3.
            var workerCostInfo = MonoSingleton<WorkerManager>.Instance.GetWorkersOnRouteForBuilding(buildingId).Count * MonoSingleton<WorkerManager>.Instance.workerDayWage / ticksPerMinute + building.arrivedWorkers.Count * MonoSingleton<WorkerManager>.Instance.workerDayWage / ticksPerMinute;

            // A zero average is guarded to avoid dividing by zero; 50 ticks per item shows 0.02.
            SetText(itemsPerTick, statsForBuilding.AverageTicksToCreate != 0 ? 1f / statsForBuilding.AverageTicksToCreate : 0, false, false, roundingAmount: 2);
            
            // The cost is shown negated, so the colour check paints a non-zero cost red.
            SetText(workerCostPerTick, -workerCostInfo, true, true, roundingAmount: 2);
           
            if (building.SelectedRecipe)
            {
                // Revenue per item is CalculateBuyPriceForItem for one unit of the recipe's
                // InternalResource. At 30 gold and 10 ticks per item this shows 3 per tick, and
                // with a worker cost of 0.3 the profit is 2.7.
                var revenue = MonoSingleton<EconomyService>.Instance.CalculateBuyPriceForItem(building.SelectedRecipe.InternalResource, 1);
                var expectedRevenue = statsForBuilding.AverageTicksToCreate != 0 ? (float)revenue / (float)statsForBuilding.AverageTicksToCreate : 0;
                SetText(expectedGoldPerTick, expectedRevenue, true, true, roundingAmount: 2);
                
                SetText(expectedProfitPerTick, expectedRevenue - workerCostInfo, true, true, roundingAmount: 2);
                
            } else if (building.GeneratesItems)
            {
                // Without a recipe, revenue is averaged from past earnings: 200 gold over 10 items
                // at 5 ticks each gives 20 / 5 = 4 per tick. A zero item count or zero tick
                // average gives 0.
                var expectedRevenue = statsForBuilding.ItemsCreated != 0 && statsForBuilding.AverageTicksToCreate != 0 ? ((float)statsForBuilding.TotalGoldEarned / (float)statsForBuilding.ItemsCreated) / (float)statsForBuilding.AverageTicksToCreate : 0;
                SetText(expectedGoldPerTick, expectedRevenue, true, true, roundingAmount: 2);
                
                SetText(expectedProfitPerTick, expectedRevenue - workerCostInfo, true, true, roundingAmount: 2);
            }
            else
            {
                // With neither a recipe nor item generation there is no revenue figure, so both
                // rows are hidden.
                expectedGoldPerTick.transform.parent.gameObject.SetActive(false);
                expectedProfitPerTick.transform.parent.gameObject.SetActive(false);
            }

            noStatsYet.SetActive(false);
        }
        else
        {
            noStatsYet.SetActive(true);
        }
    }

    /// <summary>
    /// &lt;sprite=0&gt; is a TextMeshPro tag that inserts sprite 0 before the number. A zero amount
    /// leaves the field's previous colour, because the colour is only set for non-zero amounts.
    /// </summary>
    private void SetText(TMP_Text field, int amount, bool addGoldIcon, bool showInColor)
    {
        var newText = addGoldIcon ? $"<sprite=0>{amount}" : $"{amount}";
        field.SetText(newText);
        if (showInColor && amount != 0)
        {
            field.color = amount < 0 ? Color.red : Color.green;
        }
    }
    private void SetText(TMP_Text field, float amount, bool addGoldIcon, bool showInColor, int roundingAmount = 2)
    {
        // The text is always rounded to two places; roundingAmount only feeds the sign test for
        // the colour.
        var newText = addGoldIcon ? $"<sprite=0>{Math.Round(amount, 2)}" : $"{Math.Round(amount, 2)}";
        field.SetText(newText);
        if (showInColor && Math.Round(amount, 2) != 0)
        {
            field.color = Math.Round(amount, roundingAmount) < 0 ? Color.red : Color.green;
        }
    }

    private void OnEnable()
    {
        // The id is read before subscribing and updating, so the immediate refresh targets the
        // right building.
        buildingId = window.LinkedBuildingId;
        MonoSingleton<ItemStatsManager>.Instance.BuildingStatChanged += BuildingStatChanged;
        MonoSingleton<EventManager>.Instance.Tick += OnTick;

        UpdateVisuals();
    }

    private void OnDisable()
    {
        MonoSingleton<ItemStatsManager>.Instance.BuildingStatChanged -= BuildingStatChanged;
        MonoSingleton<EventManager>.Instance.Tick -= OnTick;

    }

    private void BuildingStatChanged(object sender, Guid e)
    {
        if (buildingId == e)
        {
            UpdateVisuals();
        }
    }
}
