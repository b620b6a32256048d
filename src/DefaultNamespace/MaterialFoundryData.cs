/*
 * Holds one foundry's runtime state: the two chosen materials, an alloying flag, the research in
 * progress with its countdown and ingredients, and the previous research and its ingredients. It
 * converts to and from MaterialFoundrySaveData, which stores each research as its ItemToUnlock
 * name, so loading looks each name up again through UnlockablesManager. AssignResearch starts a
 * run and FinishResearch moves the current run into the last slot.
 */
using System;
using System.Collections.Generic;
using RensaTro.Items;
using ModCore;

namespace DefaultNamespace
{
    public class MaterialFoundryData
    {
        public Guid foundryId;
        public ResourceRequirement materialOne;
        public ResourceRequirement materialTwo;
        public bool isAlloying;
        public int ticksUntilCompletion;
        public List<ResourceRequirement> currentIngredients = new List<ResourceRequirement>();
        public MaterialResearchDefinition currentResearch;

        public List<ResourceRequirement> lastIngredients = new List<ResourceRequirement>();
        public MaterialResearchDefinition lastResearch;
        public MaterialResearchResult? failure;

        public MaterialFoundryData()
        {
        }

        public MaterialFoundryData(Guid foundryId)
        {
            this.foundryId = foundryId;
        }

        public MaterialFoundryData(MaterialFoundrySaveData data)
        {
            foundryId = data.foundryId;
            materialOne = data.materialOne;
            materialTwo = data.materialTwo;
            isAlloying = data.isAlloying;
            ticksUntilCompletion = data.ticksUntilCompletion;
            // A save without this list becomes an empty list, so later code can iterate it without
            // a null check.
            currentIngredients = data.currentIngredients ?? new List<ResourceRequirement>();
            // The saved name is resolved back to a definition through
            // UnlockablesManager.GetMaterial. It is the counterpart of MaterialFoundrySaveData
            // writing ItemToUnlock.Name.
            currentResearch = MonoSingleton<UnlockablesManager>.Instance.GetMaterial(data.currentResearch);
            lastIngredients = data.lastIngredients ?? new List<ResourceRequirement>();
            lastResearch = MonoSingleton<UnlockablesManager>.Instance.GetMaterial(data.lastResearch);
            failure = data.failure;
        }

        public void AssignResearch(MaterialResearchDefinition research, List<ResourceRequirement> ingredients)
        {
            currentResearch = research;
            currentIngredients = ingredients ?? new List<ResourceRequirement>();
            // The countdown starts at the research's ticksToResearch. research is dereferenced
            // here, so it must not be null, although a null ingredient list is allowed.
            ticksUntilCompletion = research.ticksToResearch;
        }

        public void FinishResearch()
        {
            // The current list object itself becomes the last list. A new list is assigned to
            // currentIngredients below, so later changes to the current list do not alter the last
            // one.
            lastIngredients = currentIngredients;
            lastResearch = currentResearch;
            currentResearch = null;
            currentIngredients = new List<ResourceRequirement>();
            // Clearing the countdown together with currentResearch leaves the foundry idle rather
            // than still counting down.
            ticksUntilCompletion = 0;
        }
    }
}
