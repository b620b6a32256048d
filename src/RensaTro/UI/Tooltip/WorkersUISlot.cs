/*
 * Shows hired workers against the maximum and fills a localised tooltip with figures for wages,
 * recreation areas and the GetMaxWorkers result.
 */
using TMPro;
using UnityEngine;

namespace RensaTro.UI.Tooltip
{
    public class WorkersUISlot : MonoBehaviour
    {
        public TextMeshProUGUI amount;
        private bool _set;
        private TextTooltipTrigger _tooltip;

        private void Start()
        {
            _tooltip = GetComponent<TextTooltipTrigger>();
        }

        void Update()
        {
            // Because UpdateTooltip sets _set on its first run, Update refreshes only once. Later
            // updates come from external calls to UpdateTooltip.
            if (!_set)
            {
                UpdateTooltip();
            }
        }

        public void UpdateTooltip()
        {
            (int _workers, int _maxWorkers) = MonoSingleton<WorkerManager>.Instance.GetWorkers();
            amount.SetText($"{_workers}/{_maxWorkers}");
            int _food = MonoSingleton<WorkerManager>.Instance.GetMaxWorkers();
            
            _tooltip.header = LocalisationSystem.GetLocalisedValue("tooltip_game_workers");
            // The substitution values are passed in this order: total wages, recreation area
            // count, then the GetMaxWorkers result held in _food.
            _tooltip.content = LocalisationSystem.GetLocalisedValueSubstitute(
                "tooltip_game_max_workers",
                new[]
                {
                    MonoSingleton<WorkerManager>.Instance.TotalWagesToPay.ToString(),
                    MonoSingleton<global::Pathfinding.RecreationAreaManager>.Instance.GetRecreationAreaCount().ToString(),
                    _food.ToString()
                });
            _set = true;
        }
    }
}
