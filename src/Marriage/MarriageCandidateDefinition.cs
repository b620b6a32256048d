/*
 * Designer-edited asset describing one marriage candidate: display details, feedback texts,
 * faction score changes and how much the candidate values given items. Price multipliers come from
 * four preference tiers, checked from favourite to hated, plus a faction modifier interpolated
 * from a normalised faction score. A proposal's worth is compared against the minimum sell price,
 * which is clamped to at least 1. The score fields are added to the faction score as they are, so
 * the failure costs are stored as negative numbers.
 */
using System.Collections.Generic;
using RensaTro.Enums;
using Research;
using UnityEngine;

namespace Marriage
{
    [CreateAssetMenu(menuName = "RensaTro/Faction/MarriageCandidate", fileName = "MarriageCandidate"), System.Serializable]
    public class MarriageCandidateDefinition : ScriptableObject, IUnlockableDefinition
    {
        [Header("Details")]
        [SerializeField]
        public string candidateName;
        [SerializeField]
        public string candidateDescription;
        [SerializeField]
        public Sprite candidateImage;
        
        [SerializeField]
        public Faction faction;


        [Header("Feedback")]
        [SerializeField]
        public string feedbackIfSuccessful;
        [SerializeField]
        public string feedbackIfSmallFailure;
        [SerializeField]
        public string feedbackIfLargeFailure;


        [Header("Proposal")]
        [SerializeField] private int minimumSellPrice;

        /// <summary>
        /// Bounds used by GetFactionModifier; with the defaults, a normalised score of 0 gives 0.5,
        /// 0.5 gives 1.0, and 1 gives 1.5.
        /// </summary>
        [SerializeField] private float minFactionModifierOnItemPrice = 0.5f;
        [SerializeField] private float maxFactionModifierOnItemPrice = 1.5f;

        /// <summary>
        /// Added as-is through IncreaseFactionScore, so the failure values below need their minus
        /// sign to lower the score.
        /// </summary>
        [SerializeField]
        public int factionScoreBonusIfSuccessful = 5000;
        [SerializeField]
        public int factionScoreCostIfSmallFailure = -500;
        [SerializeField]
        public int factionScoreCostIfLargeFailure = -5000;


        public bool Married
        {
            get;
            set;
        }


        /// <summary>
        /// A value of zero or below becomes 1, for example 0 or -3 both give 1, which keeps the
        /// later division by this price from dividing by zero.
        /// </summary>
        public int GetMinimumSellPrice()
        {
            return minimumSellPrice <= 0 ? 1 : minimumSellPrice;
        }

        /// <summary>
        /// The attribute targets the compiler-generated backing field, so Unity serialises this
        /// auto-property in the inspector.
        /// </summary>
        [field: SerializeField]
        [field: InspectorName("Favourite Item Types")]
        public List<long> FavouriteItemTypeIds
        {
            get;
            set;
        }

        [field: SerializeField]
        [field: InspectorName("Favourite Material Types")]
        public List<long> FavouriteMaterialItemTypeIds
        {
            get;
            set;
        }

        [Header("Favourite")]
        [SerializeField]
        private double favouriteModifier = 1.25;



        [field: SerializeField]
        [field: InspectorName("Liked Item Types")]
        public List<long> LikedItemTypeIds
        {
            get;
            set;
        }

        [field: SerializeField]
        [field: InspectorName("Liked Material Types")]
        public List<long> LikedMaterialItemTypeIds
        {
            get;
            set;
        }

        [Header("Liked")]
        [SerializeField]
        private double likedModifier = 1.1;


        [field: SerializeField]
        [field: InspectorName("Disliked Item Types")]
        public List<long> DislikedItemTypeIds
        {
            get;
            set;
        }

        [field: SerializeField]
        [field: InspectorName("Disliked Material Types")]
        public List<long> DislikedMaterialItemTypeIds
        {
            get;
            set;
        }

        [Header("Disliked")]
        [SerializeField]
        private double dislikedModifier = 0.9;



        [field: SerializeField]
        [field: InspectorName("Hated Item Types")]
        private List<long> HatedItemTypeIds
        {
            get;
            set;
        }

        [field: SerializeField]
        [field: InspectorName("Hated Material Types")]
        private List<long> HatedMaterialItemTypeIds
        {
            get;
            set;
        }

        [Header("Hated")]
        [SerializeField]
        private double hatedModifier = 0.75;

        /// <summary>
        /// Tiers are checked in order favourite, liked, disliked, hated, and the first list
        /// containing the id wins. An id listed as both favourite and hated returns
        /// favouriteModifier, 1.25 by default; an id in no list returns 1.
        /// </summary>
        public double GetItemModifier(long itemId)
        {
            if (FavouriteItemTypeIds.Contains(itemId))
                return favouriteModifier;

            if (LikedItemTypeIds.Contains(itemId))
                return likedModifier;

            if (DislikedItemTypeIds.Contains(itemId))
                return dislikedModifier;

            if (HatedItemTypeIds.Contains(itemId))
                return hatedModifier;

            return 1;
        }

        /// <summary>
        /// Same first-match tier order as GetItemModifier, but over the material lists; an id in no
        /// list returns 1.
        /// </summary>
        public double GetMaterialModifier(long materialId)
        {
            if (FavouriteMaterialItemTypeIds.Contains(materialId))
                return favouriteModifier;

            if (LikedMaterialItemTypeIds.Contains(materialId))
                return likedModifier;

            if (DislikedMaterialItemTypeIds.Contains(materialId))
                return dislikedModifier;

            if (HatedMaterialItemTypeIds.Contains(materialId))
                return hatedModifier;

            return 1;
        }

        /// <summary>
        /// Mathf.Lerp clamps its third argument to 0..1, so a score of 2 still gives the maximum,
        /// 1.5 by default, and a score of -1 gives the minimum.
        /// </summary>
        public float GetFactionModifier(float factionScore)
        {
            return Mathf.Lerp(minFactionModifierOnItemPrice, maxFactionModifierOnItemPrice, factionScore);
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the same preference lists and Sprite as
        /// this asset.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
