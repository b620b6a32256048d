/*
 * Shows the gold amount and its tooltip, and turns the number red with a warning whenever gold
 * does not exceed the total wages.
 */
using TMPro;
using UnityEngine;

namespace RensaTro.UI.Tooltip
{
    public class GoldUISlot : MonoBehaviour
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
            // Update keeps polling only until one refresh finds gold above wages. After that,
            // refreshes come from outside callers such as the per-tick UpdateVisuals.
            if (!_set)
            {
                UpdateTooltip();
            }
        }

        public void UpdateTooltip()
        {
            int _wages = MonoSingleton<WorkerManager>.Instance.TotalWagesToPay;
            int _gold = GoldHelper.GetGold();

            // Example: 50 gold against 50 wages counts as short. The header is not touched in this
            // branch, so it keeps its previous text.
            if (_gold <= _wages)
            {
                amount.SetText($"<color=red>{_gold}</color>");
                _tooltip.content = "lbl_tooltip_goldcoin_warning".Translate();
                return;
            }
            amount.SetText($"{_gold}");
            _tooltip.header = "tooltip_game_gold".Translate();
            _tooltip.content = "tooltip_game_gold_description".Translate();
            
            _set = true;
        }
    }
}
