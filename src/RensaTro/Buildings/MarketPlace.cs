/*
 * Marketplace where the player buys items with gold into the OutputBuffer, which also serves as
 * the input buffer, and sells through EconomyService. The single-item Buy checks gold, then space,
 * and shows a localized toast on failure. The list Buy checks the total price and total fit up
 * front, then charges and adds each order one by one, recording history and stats. Each tick fills
 * BuildingDefinition from the grid if it is unset, forwards the tick to an open window, and
 * handles audio. Awake caches EconomyService.Instance, so Sell and Buy rely on Awake having run.
 */
using System.Collections.Generic;
using System.Linq;
using RensaTro.Audio;
using Economy;
using RensaTro.Enums;
using RensaTro.Items;
using ModCore;
using UnityEngine;

namespace RensaTro.Buildings
{
    public class MarketPlace : BaseBuilding
    {
        /// <summary>
        /// Replaces the base tick and never calls base.OnTick.
        /// </summary>
        protected override void OnTick(object sender, System.EventArgs e)
        {
            if (BuildingDefinition == null)
            {
                // The grid lookup is repeated each tick only while the definition is still null.
                BuildingDefinition =
                    (IBuildingDefinition)GridManager.GridBuilder.GetBuildingGridObjectForId(_id)
                        .GridTypeDefinition;
            }
			
            if (WindowInstance != null)
                WindowInstance.OnTick();
            HandleAudio();
        }

        /// <summary>
        /// Stays null until Awake runs.
        /// </summary>
        private EconomyService _economyService;

        public AudioClip buyItemAudioClip;

        private void Awake()
        {
            // Base setup runs before the service is cached.
            base.Awake();
            _economyService = EconomyService.Instance;
        }

        public override long BuildingTypeId { get; set; } = (long)BuildingType.Marketplace;

        public override ResourceManager GetInputBuffer()
        {
            return OutputBuffer;
        }

        public override void OnBuildingClicked()
        {
            if (WindowPrefab == null || StateManager.Instance().CurrentState == GameState.PAUSE_MENU) return;

            WindowManager.Instance.SpawnWindow(this, WindowPrefab,
                go => { go.GetComponent<MarketPlaceWindow>().Initialize(this); });
        }

        public void Sell(ResourceManager inventory)
        {
            // Hands the whole inventory and this building's id to the economy service.
            _economyService.SellInventory(_id, inventory);
        }

        public bool Buy(ResourceDefinition itemDefinition, int currentQuantity)
        {
            var resourceItem = itemDefinition.InternalResource;
            // Gold is checked before space, so a player short on both sees only the gold toast.
            // Nothing is charged unless both checks pass.
            if (!GoldHelper.HasEnoughGold(_economyService.CalculateBuyPriceForItem(resourceItem, currentQuantity)))
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER,
                    LocalisationSystem.GetLocalisedValue("toast_error_notenoughgoldforitem"), 10f);
                return false;
            }

            if (OutputBuffer.FitsInInventory(new ResourceRequirement(resourceItem, currentQuantity, false)) == false)
            {
                ToastManager.Instance.ShowToast(ToastType.DANGER,
                    LocalisationSystem.GetLocalisedValue("toast_error_notenoughroomforitem"), 10f);
                return false;
            }

            // Recomputed with the same arguments used for the gold check.
            int price = _economyService.CalculateBuyPriceForItem(resourceItem, currentQuantity);
            GoldHelper.RemoveGold(price);
            ResourceRequirement resourceRequirement = new(resourceItem, currentQuantity, false);
            OutputBuffer.AddResource(resourceRequirement);
            // Single-item purchases are logged with history type Buy.
            BuyHistoryManager.Instance.AddHistoryOrder(_id,
                new BuyHistoryItem(BuyHistoryType.Buy, currentQuantity, price, resourceItem));
            ItemStatsManager.Instance.UpdateBuySellStat(resourceRequirement.InnerResource, currentQuantity, price,
                BuyHistoryType.Buy);

            SoundManager.Instance.PlayEffect(buyItemAudioClip);
            return true;
        }

        public bool Buy(List<ResourceRequirement> orders)
        {
            // Fails without any toast. Gold and fit are checked for the whole list before any
            // order is charged or added.
            if (!GoldHelper.HasEnoughGold(_economyService.CalculateBuyPriceForItems(orders)))
                return false;
            
            if (!OutputBuffer.FitsInInventory(orders))
                return false;
            
            foreach (var order in orders)
            {
                // Each order is priced and charged on its own inside the loop.
                int price = _economyService.CalculateBuyPriceForItem(order.InnerResource, order.Count);
                GoldHelper.RemoveGold(price);
                OutputBuffer.AddResource(new ResourceRequirement(order.InnerResource, order.Count, false));
                // Logged as BuyOrder in history, but as Buy in the item stats below.
                BuyHistoryManager.Instance.AddHistoryOrder(_id,
                    new BuyHistoryItem(BuyHistoryType.BuyOrder, order.Count, price, order.InnerResource));
                ItemStatsManager.Instance.UpdateBuySellStat(order.InnerResource, order.Count, price,
                    BuyHistoryType.Buy);
            }

            // Only this list path updates tutorial progress.
            TutorialManager.Instance.CheckProgressIfRelatedToResource();
            return true;
        }

        public int HowManyInInventory(ResourceRequirement item)
        {
            // Uses only the item's resource and ignores the requirement's count.
            return OutputBuffer.GetCount(item.InnerResource, true);
        }
    }
}
