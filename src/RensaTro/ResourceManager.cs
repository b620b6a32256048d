/*
 * Holds one inventory as counts per resource and enforces stack-based capacity, with MaxStacks
 * stacks of at most MaxPerStack units each. Adds and removes go through the Fits and Has checks
 * first, and every successful change is reported to the EventManager: as a global-inventory change
 * for the global instance, or as an update request for the others. Removal can match stored
 * resources loosely, ignoring materials, components or both. It reports which stored key it took,
 * and MoveItemTo uses that key to copy the item's materials and components into the target. The
 * global instance accepts adds regardless of capacity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RensaTro.Enums;
using RensaTro.Items;
using UnityEngine;

namespace RensaTro
{
    public class ResourceManager
    {
        public int MaxPerStack { get; set; }
        /// <summary>
        /// Count per distinct resource. A key is removed once its count drops to zero or below, so
        /// empty entries do not count toward stacks.
        /// </summary>
        [SerializeField] private Dictionary<ResourceBase, int> inventory;
        /// <summary>
        /// Global instances skip the capacity check in AddResource and raise changed events instead
        /// of update events.
        /// </summary>
        private bool IsGlobal;
        public int MaxStacks;
        
        /// <summary>
        /// Clear does not raise this; callers raise it through CallInventoryClearedEvent.
        /// </summary>
        public event EventHandler Cleared;

        public void CallInventoryClearedEvent()
        {
            Cleared?.Invoke(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// The defaults give 12 stacks of 20, a capacity of 240 units.
        /// </summary>
        public ResourceManager(bool isGlobal = false, int maxPerStack = 20, int maxStacks = 12)
        {
            IsGlobal = isGlobal;
            MaxPerStack = maxPerStack;
            MaxStacks = maxStacks;
            this.inventory = new Dictionary<ResourceBase, int>();
        }

        public int GetTotalCount()
        {
            return inventory.Values.Sum();
        }
        
        public int GetCount(ResourceBase resource, bool specificComparison = true)
        {
            if (specificComparison)
            {
                return inventory.ContainsKey(resource) ? inventory[resource] : 0;   
            }
            
            // Loose lookup: the first key with the same item type and specific type, whatever its
            // materials or components.
            var foundKey = inventory.Keys.FirstOrDefault(k => k.ItemTypeId == resource.ItemTypeId && k.SpecificItemTypeId == resource.SpecificItemTypeId);

            return foundKey != null && inventory.ContainsKey(foundKey) ? inventory[foundKey] : 0;
        }

        public bool AddResource(ResourceRequirement requirement)
        {
            // Only non-global inventories can refuse, and nothing is changed when they do.
            if (!FitsInInventory(requirement) && !IsGlobal) return false;

            var resource = requirement.InnerResource;

            if (!inventory.ContainsKey(resource))
            {
                inventory[resource] = requirement.Count;
            }
            else
            {
                inventory[resource] += requirement.Count;
            }
            
            if (IsGlobal)
            {
                // The Instance?. calls skip the report when no EventManager exists.
                MonoSingleton<EventManager>.Instance?.CallGlobalInventoryChangedEvent(resource, requirement.Count);
            }
            else
            {
                MonoSingleton<EventManager>.Instance?.CallUpdateGlobalInventoryEvent(resource, requirement.Count);
            }
            
            return true;
        }

        public bool FitsInInventory(ResourceRequirement requirement)
        {
            var resource = requirement.InnerResource;

            // Room exists when the free stacks cover the new units, counted in fractional stacks.
            // With 11 of 12 stacks used and 20 per stack, 20 more units fit (1 >= 1.0) but 30 do
            // not (1 < 1.5).
            var hasRoomForAnyStack = GetStackCount() <= MaxStacks && MaxStacks - GetStackCount() >= (float)requirement.Count / MaxPerStack;
            
            // A resource not yet stored needs only fresh stacks.
            if (!inventory.ContainsKey(resource) && hasRoomForAnyStack)
            {
                return true;
            }

            if (!inventory.ContainsKey(resource))
            {
                return false;
            }

            // A stored resource may first top up its partly filled last stack. Holding 25 with 20
            // per stack leaves 5 in the last stack, so up to 15 more fit without a new stack. A
            // full last stack (remainder 0) goes straight to the stack check.
            if (inventory[resource] % MaxPerStack != 0 && inventory[resource] % MaxPerStack + requirement.Count <= MaxPerStack)
            {
                return true;
            }

            return hasRoomForAnyStack;
        }

        /// <summary>
        /// True only if every requirement fits on its own against the current contents. An empty
        /// list gives true.
        /// </summary>
        public bool FitsInInventory(List<ResourceRequirement> requirements)
        {
            var result = true;
            foreach (var requirement in requirements)
            {
                if (!FitsInInventory(requirement))
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        internal bool HasRoom()
        {
            // Measures room in raw units, ignoring how they split into stacks: with 240 capacity
            // and 239 stored this is still true.
            return MaxPerStack * MaxStacks - GetTotalCount() > 0;
        }

        public bool HasRoom(List<ResourceRequirement> requirements)
        {
            return true;
        }

        public int GetStackCount()
        {
            var stackCount = 0;
            
            foreach (var amount in inventory.Values)
            {
                // Each resource takes its count divided by the stack size, rounded up, so 41 units
                // at 20 per stack take 3 stacks.
                stackCount += (int)Math.Ceiling((double)amount / MaxPerStack);
            }

            return stackCount;
        }

        public bool RemoveResource(ResourceRequirement requirement, bool ignoreMaterials = false, bool ignoreComponents = true)
        {
            // Takes everything in one call in any of these cases: components matter, the resource
            // has no specific type, it is a gold coin, or only one unit is asked for. Otherwise
            // the units are removed one at a time.
            if (!ignoreComponents || requirement.IsSpecificItemType((long)SpecificItemType.None) || requirement.IsSpecificItemType((long)SpecificItemType.GoldCoin) || requirement.Count <= 1)
            {
                return RemoveResource(requirement, out _, ignoreMaterials, ignoreComponents);
            }
             
            var result = true;
            // Each unit is looked up anew, so units can come from different stored resources of
            // the same type. The loop stops at the first unit not found, and units already taken
            // stay removed.
            for (var i = 0; i < requirement.Count; i++)
            {
                result = RemoveResource(
                    new ResourceRequirement(
                        requirement.InnerResource, 
                        1, 
                        requirement.IsMultipleOptional), 
                    out _,
                    ignoreMaterials, 
                    true);

                if (!result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Finds a stored resource that matches under the chosen rules and holds at least the
        /// requested count. It subtracts from that resource and reports it through resourceBaseOut.
        /// </summary>
        private bool RemoveResource(ResourceRequirement requirement, out ResourceBase resourceBaseOut, bool ignoreMaterials = false, bool ignoreComponents = true)
        {
            resourceBaseOut = null;

            if (!HasRequirement(requirement, ignoreMaterials, ignoreComponents))
            {
                return false;
            }
            
            // Matching rules: with both ignored, same type only; with components ignored, same
            // type and all materials; with materials ignored, same type and components. With
            // neither ignored, no branch runs and the exact resource is used.
            if (ignoreComponents & ignoreMaterials)
            {
                resourceBaseOut = inventory.Where(x => x.Value >= requirement.Count)
                    .FirstOrDefault(x => x.Key.IsSameType(requirement.InnerResource)).Key;
            }

            if (ignoreComponents && !ignoreMaterials)
            {
                resourceBaseOut = inventory.Where(x => x.Value >= requirement.Count)
                    .FirstOrDefault(x => x.Key.IsSameTypeAndAllMaterials(requirement.InnerResource)).Key;
            }

            if (!ignoreComponents & ignoreMaterials)
            {
                resourceBaseOut = inventory.Where(x => x.Value >= requirement.Count)
                    .FirstOrDefault(x => x.Key.IsSameTypeAndComponents(requirement.InnerResource)).Key;
            }
            
            // This is also the fallback when no stored key of the right kind holds the whole
            // count.
            if (resourceBaseOut == null)
            {
                resourceBaseOut = requirement.InnerResource;
            }

            inventory[resourceBaseOut] -= requirement.Count;

            // Dropping the key at zero keeps GetStackCount and IsEmpty accurate.
            if (inventory[resourceBaseOut] <= 0)
            {
                inventory.Remove(resourceBaseOut);
            }

            if (!IsGlobal)
            {
                // Non-global removals are reported with a negative count.
                MonoSingleton<EventManager>.Instance?.CallUpdateGlobalInventoryEvent(resourceBaseOut, -requirement.Count);
            }
            else
            {
                MonoSingleton<EventManager>.Instance?.CallGlobalInventoryChangedEvent(resourceBaseOut, requirement.Count);
            }
            
            return true;
        }

        public bool AddResources(List<ResourceRequirement> requirements)
        {
            // Each requirement is checked against the inventory as it stands before any of them is
            // added, and nothing is added if one fails.
            if (requirements.Select(x => FitsInInventory(x)).Any(x => !x))
            {
                return false;
            }

            var result = true;
            foreach (var requirement in requirements)
            {
                result &= AddResource(requirement);
            }

            return result;
        }
        
        public bool RemoveResources(List<ResourceRequirement> requirements, bool ignoreMaterials = false, bool ignoreComponents = true)
        {
            if (!HasRequirements(requirements, ignoreMaterials, ignoreComponents))
            {
                return false;
            }

            var result = true;
            foreach (var requirement in requirements)
            {
                // Materials are ignored for any requirement that names a specific item type, the
                // same rule HasRequirements applied.
                result &= RemoveResource(requirement, ignoreMaterials || !requirement.IsSpecificItemType((long)SpecificItemType.None), ignoreComponents);
            }

            return result;
        }
        
        public bool HasResource(ResourceBase resource, bool ignoreMaterials = false, bool ignoreComponents = true)
        {
            // With materials ignored, a loose match on type, or on type and components, is enough;
            // every other case needs the exact key.
            if (ignoreComponents & ignoreMaterials && inventory.Keys.Any(r => r.IsSameType(resource)))
            {
                return true;
            }
            
            if (!ignoreComponents & ignoreMaterials && inventory.Keys.Any(r => r.IsSameTypeAndComponents(resource)))
            {
                return true;
            }
            
            if (inventory.ContainsKey(resource))
            {
                return true;
            }

            return false;
        }

        public bool HasRequirement(ResourceRequirement requirement, bool ignoreMaterials = false, bool ignoreComponents = true)
        {
            var resourceType = requirement.InnerResource;

            // Loose checks need a single stored resource that matches and holds the full count;
            // counts of several matching resources are not summed.
            if (ignoreComponents & ignoreMaterials && HasResource(resourceType, true) && inventory.Where(g => g.Key.IsSameType(resourceType)).Any(g => g.Value >= requirement.Count))
			{
                return true;
            }
            
			// When materials count, HasResource here reduces to an exact key check, so the indexer
			// is reached only for a stored key.
			if (ignoreComponents && HasResource(resourceType) && inventory[resourceType] >= requirement.Count)
			{
                return true;
            }
            
            if (!ignoreComponents & ignoreMaterials && HasResource(resourceType, true, false) && inventory.Where(g => g.Key.IsSameTypeAndComponents(resourceType)).Any(g => g.Value >= requirement.Count))
			{
                return true;
            }
			if(!ignoreComponents && HasResource(resourceType, false, false) && inventory[resourceType] >= requirement.Count)
			{
                return true;
            }
            
			return false;
        }

        public bool HasRequirements(List<ResourceRequirement> requirements, bool ignoreMaterials = false, bool ignoreComponents = true)
        {
            // An empty list counts as not met, so RemoveResources and MoveItemsTo refuse it.
            if (requirements.Count == 0)
			{
                return false;
            }

            foreach (var requirement in requirements)
            {
                if (!HasRequirement(
                        requirement, 
                        ignoreMaterials || !requirement.IsSpecificItemType((long)SpecificItemType.None),
                        ignoreComponents))
                {
                    return false;
                }
            }

			return true;
        }

        public bool MoveItemsTo(ResourceManager target, List<ResourceRequirement> requirements, bool ignoreMaterials = false, bool ignoreComponents = true)
        {
            if (!HasRequirements(requirements, ignoreMaterials, ignoreComponents))
			{
                return false;
            }
            
            var result = true;
            foreach (var requirement in requirements)
            {
                result &= MoveItemTo(target, requirement, ignoreMaterials, ignoreComponents);
            }
            
            return result;
        }

        public bool MoveItemTo(ResourceManager target, ResourceRequirement requirement, bool ignoreMaterials = false, bool ignoreComponents = true)
        {
            // resourceBase is the stored key actually taken. Under loose matching, its materials
            // and components may differ from the requirement's.
            var success = RemoveResource(requirement, out var resourceBase, ignoreMaterials, ignoreComponents);
            
            if (!success)
            {
                return false;
            }

            // The moved item keeps the requirement's type ids and heat data but takes the
            // materials and components of the taken item. ToList gives the target its own copies
            // of those lists.
            var itemToTransfer = new ResourceRequirement(
                new ResourceBase(
                    resourceBase.MaterialItemTypeIds.ToList(), 
                    requirement.InnerResource.ItemTypeId,
                    requirement.InnerResource.SpecificItemTypeId,
                    requirement.InnerResource.IsPossibleHeatSource,
                    requirement.InnerResource.ProvidesHeatForTicks,
                    resourceBase.Components.ToList()), 
                requirement.Count,
                requirement.IsMultipleOptional);
                     
            // If the target refuses, the items are put back into this inventory.
            if (!target.AddResource(itemToTransfer))
            {
                // Put back under the taken key. This re-add goes through AddResource and reports
                // like any other add.
                AddResource(new ResourceRequirement(resourceBase, requirement.Count, requirement.IsMultipleOptional));
                return false;
            }

            return true;
        }

        public bool IsEmpty()
        {
            return !inventory.Keys.Any();
        }
        
        public bool HasItems()
        {
            return inventory.Keys.Any();
        }

        public void Clear()
        {
            inventory.Clear();
        }

        public List<ResourceRequirement> GetAsList()
        {
            // One entry per stored resource with its full count; this is the form
            // GlobalResourceManager saves.
            return inventory.Keys.Select(k => new ResourceRequirement(k, GetCount(k), false)).ToList();
        }
        
        public List<ResourceRequirement> GetAsStackList()
        {
            var resourceRequirements = new List<ResourceRequirement>();

            foreach (var key in inventory.Keys)
            {
                var count = GetCount(key);

                // Counts above one stack are split into full stacks plus a remainder, so 45 at 20
                // per stack gives 20, 20 and 5.
                if (count <= MaxPerStack)
                {
                    resourceRequirements.Add(new ResourceRequirement(key, count, false));
                    continue;
                }
                
                for (var i = 0; i <= count; i += MaxPerStack)
                {
                    var stackCount = count - i;

                    // Skips the empty stack produced when the count is an exact multiple: 40
                    // reaches i = 40 and a stack count of 0.
                    if (stackCount <= 0)
                    {
                        continue;
                    }

                    stackCount = Math.Min(MaxPerStack, stackCount);
                    resourceRequirements.Add(new ResourceRequirement(key, stackCount, false));
                }

            }

            return resourceRequirements;
        }
        
        public Dictionary<ResourceDefinition, int> GetAsResourceDefinitionDict()
        {
            // Each stored resource is mapped to its definition, and the count is read back through
            // the definition's InternalResource, so that resource must be a key here.
            return inventory.Keys.Select(x =>
                MonoSingleton<ResourceDefinitionManager>.Instance.getResourceItemDefinition(x)).ToDictionary(x => x, x => inventory[x.InternalResource]);
        }
    }
}
