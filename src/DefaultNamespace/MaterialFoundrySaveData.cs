/*
 * Serializable snapshot of MaterialFoundryData in which research definitions are reduced to their
 * material names; the MaterialFoundryData constructor that takes this type reverses the
 * conversion.
 */
using System;
using System.Collections.Generic;
using RensaTro.Items;

namespace DefaultNamespace
{
    public class MaterialFoundrySaveData
    {
        public Guid foundryId;
        public ResourceRequirement materialOne;
        public ResourceRequirement materialTwo;
        public bool isAlloying;
        
        public int ticksUntilCompletion;
        public List<ResourceRequirement> currentIngredients;
        /// <summary>
        /// Name of the material the research unlocks, or null when nothing is being researched.
        /// </summary>
        public string currentResearch;
        
        public List<ResourceRequirement> lastIngredients;
        public string lastResearch;

        public MaterialResearchResult? failure;

        public MaterialFoundrySaveData()
        {
        }

        public MaterialFoundrySaveData(MaterialFoundryData data)
        {
            foundryId = data.foundryId;
            materialOne = data.materialOne;
            materialTwo = data.materialTwo;
            isAlloying = data.isAlloying;
            ticksUntilCompletion = data.ticksUntilCompletion;
            // This copies the list reference, so the snapshot and the live foundry share one list
            // until FinishResearch assigns a new one.
            currentIngredients = data.currentIngredients;
            // The null-conditional leaves null when there is no research. When research is
            // present, its ItemToUnlock must be set.
            currentResearch = data.currentResearch?.ItemToUnlock.Name;
            lastIngredients = data.lastIngredients;
            lastResearch = data.lastResearch?.ItemToUnlock.Name;
            failure = data.failure;
        }
    }
}
