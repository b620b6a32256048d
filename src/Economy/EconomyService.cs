/*
 * Prices resources for buying and selling and carries out sales. Start caches level and difficulty
 * modifiers from the current game options, and the fixed-price methods pass them to each
 * resource's definition. Selling adds gold and records the order in the buy history and the item
 * stats. The dynamic price starts from a faction override or an unmodified base price. It shifts
 * that price by population-derived demand against faction supply, then scales it by the faction
 * relation level.
 */
using RensaTro;
using RensaTro.Enums;
using RensaTro.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Economy
{
    public class EconomyService : MonoSingleton<EconomyService>
    {
        [Header("Level modifiers")]

        [SerializeField]
        float plainsPriceModifier = 1f;

        [SerializeField]
        float snowyPëaksModifier = 1f;

        [SerializeField]
        float islandsModifier = 1f;

        [SerializeField]
        float desertModifer = 1f;

        [Header("Difficulty Buy Modifiers")]
        [SerializeField]
        float easyBuyModifier = 1f;

        [SerializeField]
        float normalBuyModifier = 1f;

        [SerializeField]
        float hardBuyModifer = 1f;

        [Header("Difficulty Sell Modifiers")]
        [SerializeField]
        float easySellModifier = 1f;

        [SerializeField]
        float normalSellModifier = 1f;

        [SerializeField]
        float hardSellModifer = 1f;

        [Header("Dynamic Market Modifiers")]

        [SerializeField]
        float populationDivider = 2000;

        [Header("Faction relation Modifiers")]
        [SerializeField]
        float allianceMin2 = 1.5f;

        [SerializeField]
        float allianceMin1 = 1.2f;

        [SerializeField]
        float allianceNeutral = 1f;

        [SerializeField]
        float alliancePlus1 = 0.9f;

        [SerializeField]
        float alliancePlus2 = 0.8f;

        /// <summary>
        /// These are set by Start. Until Start runs they stay 1, and later changes to the options
        /// are not picked up.
        /// </summary>
        float _levelPriceModifer = 1f;

        float _sellDifficultyModifier = 1f;

        float _buyDifficultyModifer = 1f;

        #region private methods

        void Start()
        {
            GameOptions gameOptions = GameOptionsManager.Instance.Options;
            _levelPriceModifer = GetPriceModifierForLevel(gameOptions.Level);
            _sellDifficultyModifier = GetSellModifierForDifficulty(gameOptions.Difficulty);
            _buyDifficultyModifer = GetBuyModifierForDifficulty(gameOptions.Difficulty);
        }
    #endregion

    #region public methods



    public void SellInventory(Guid id, ResourceManager inventory)
        {
            // Each entry is sold at its full count, and the inventory is cleared only after every
            // item has been sold and recorded.
            foreach (var item in inventory.GetAsList())
            {
                SellItem(id, item);
            }

            inventory.Clear();
        }

        public void SellItem(Guid id, ResourceRequirement requirement)
        {
            var sellPrice = CalculateSellPriceForItem(requirement.InnerResource, requirement.Count);
            GoldHelper.AddGold(sellPrice);

            BuyHistoryManager.Instance.AddHistoryOrder(id, new BuyHistoryItem(BuyHistoryType.Sell, requirement.Count, sellPrice, requirement.InnerResource));
            ItemStatsManager.Instance.UpdateBuySellStat(requirement.InnerResource, requirement.Count, sellPrice, BuyHistoryType.Sell);
        }

        public int CalculateSellPriceForItem(ResourceBase resource, int count)
        {
            // Only the sell difficulty modifier is passed here. The level modifier applies to
            // buying alone.
            var result = ResourceDefinitionManager.Instance.getResourceItemDefinition(resource).CalculateSellPrice(resource, count, _sellDifficultyModifier);

            return result;
        }

        public int CalculateBuyPriceForItem(ResourceBase resource, int count = 1)
        {
            // The buy price applies both cached modifiers, level and difficulty. It passes the
            // first material type id, or the default when the resource has none.
            return ResourceDefinitionManager.Instance.getResourceItemDefinition(resource)
                .CalculateBuyPrice(count, _levelPriceModifer, _buyDifficultyModifer, resource.MaterialItemTypeIds.FirstOrDefault());
        }

        /// <summary>
        /// This sums the buy price of each order, so an empty list yields 0.
        /// </summary>
        internal int CalculateBuyPriceForItems(List<ResourceRequirement> orders) => orders.Sum(x => CalculateBuyPriceForItem(x.InnerResource, x.Count));

        public int CalculateDynamicPriceForItem(ResourceBase resource, Faction? faction, int count = 1, bool sell = false)
        {
            var definition = ResourceDefinitionManager.Instance.getResourceItemDefinition(resource);

            FactionStoreDefinition matDef = null;

            // A faction entry that matches this resource can override the base price. The copy
            // returned by DuplicateForMaterial is the one that gets read.
            if (faction != null)
            {
                var fac = FactionManager.Instance.GetFactionDefinition(faction.Value);
                if (fac != null)
                {
            matDef = fac.Items.FirstOrDefault(x => x.Resource.InternalResource == resource);
                    matDef = matDef?.DuplicateForMaterial();
                }
            }

            // Without an override, the base price ignores level and difficulty because 1 is passed
            // for both modifiers.
            var basePrice = matDef != null && matDef.OverridePrice ? matDef.Price : (sell ? definition.CalculateSellPrice(resource, 1) : definition.CalculateBuyPrice(1, 1, 1, resource.MaterialItemTypeIds.FirstOrDefault()));
            var totalPopulation = FactionManager.Instance.GetTotalPopulation();

            // This is the desired quantity. With a population of 20000 and a divider of 2000,
            // Ceiling gives 10, and 0.1 times 10 rounds to 1. A difficulty of 4 and a rarity of 9
            // then give sqrt 4 times sqrt 9, which is 6.
            var faction_Desirement = (int)Math.Round(Math.Round(0.1 * Math.Ceiling(totalPopulation / populationDivider)) * Math.Sqrt((int)resource.DifficultyToCreate) * Math.Sqrt((int)resource.RarityTier));

            var factionTotalSupply = FactionManager.Instance.GetTotalSupplyForItem(resource, faction_Desirement);

            var demandSupplyValue = faction_Desirement - factionTotalSupply;
            // Each unit of unmet demand raises the price by 0.2%, and surplus lowers it, but never
            // below half the base price. For example, base 100, desirement 6 and supply 1 give 100
            // times (1 + 5/500), which is 101.
            var sellPrice = Math.Max((int)Math.Round(basePrice / 2f), (int)Math.Round(basePrice * (1 + demandSupplyValue / 500f)));

            // The relation multiplier is applied even when no faction definition was found. It
            // comes after the half-base floor, so it can push the price below that floor.
            if (faction != null)
            {
                var factionLevel = FactionManager.Instance.GetFactionLevel(faction.Value);
                sellPrice = (int)Math.Round(sellPrice * GetFactionBuyModifier(factionLevel));
            }

            return count * sellPrice;
        }

        public float GetFactionBuyModifier(int level)
        {
            // Levels outside -2 to 2 fall back to 1 rather than to the nearest tier.
            return level switch
            {
                -2 => allianceMin2,
                -1 => allianceMin1,
                0 => allianceNeutral,
                1 => alliancePlus1,
                2 => alliancePlus2,
                _ => 1,
            };
        }

        /// <summary>
        /// Every requirement is priced with the same faction and sell flag, and an empty list gives
        /// 0.
        /// </summary>
        public int CalculateDynamicPriceForItems(List<ResourceRequirement> requirements, Faction? faction, bool sell = false) => requirements.Sum(x => CalculateDynamicPriceForItem(x.InnerResource, faction, x.Count, sell));
        #endregion

        /// <summary>
        /// Scenes that are not listed get a neutral 1.
        /// </summary>
        public float GetPriceModifierForLevel(Scenes scene)
        {
            return scene switch
            {
                Scenes.Plains => plainsPriceModifier,
                Scenes.SnowyPeaks => snowyPëaksModifier,
                Scenes.Islands => islandsModifier,
                Scenes.Desert => desertModifer,
                _ => 1f
            };
        }

        /// <summary>
        /// Any difficulty other than the three listed maps to 1.
        /// </summary>
        private float GetBuyModifierForDifficulty(DifficultySelector.Difficulty difficulty)
        {
            return difficulty switch
            {
                DifficultySelector.Difficulty.Easy => easyBuyModifier,
                DifficultySelector.Difficulty.Normal => normalBuyModifier,
                DifficultySelector.Difficulty.Hard => hardBuyModifer,
                _ => 1f
            };
        }
        private float GetSellModifierForDifficulty(DifficultySelector.Difficulty difficulty)
        {
            return difficulty switch
            {
                DifficultySelector.Difficulty.Easy => easySellModifier,
                DifficultySelector.Difficulty.Normal => normalSellModifier,
                DifficultySelector.Difficulty.Hard => hardSellModifer,
                _ => 1f
            };
        }
    }
}
