using RensaTro;
using RensaTro.Items;

public static class GoldHelper
{
    public static int GetGold()
    {
        // Gold is the GoldCoin count in the global inventory.
        return MonoSingleton<GlobalResourceManager>.Instance.inventory.GetCount(ResourceBase.GoldCoin);
    }

    public static bool HasEnoughGold(int goldNeeded)
    {
        return MonoSingleton<GlobalResourceManager>.Instance.inventory.HasRequirement(new ResourceRequirement(ResourceBase.GoldCoin, goldNeeded));
    }

    /// <summary>
    /// Removes the specified amount of gold from the inventory.
    /// </summary>
    /// <param name="gold">The amount of gold to remove from inventory.</param>
    /// <returns>A boolean that indicates whether gold was sucessfully removed or not</returns>
    public static bool RemoveGold(int gold)
    {
        bool removeSuccessful = MonoSingleton<GlobalResourceManager>.Instance.inventory.RemoveResource(new ResourceRequirement(ResourceBase.GoldCoin, gold));
        // The resource display is refreshed even when removal fails.
        MonoSingleton<GlobalResourceManager>.Instance.ui.UpdateVisuals();

        return removeSuccessful;
    }
    /// <summary>
    /// Adds the specified amount of gold to the inventory.
    /// </summary>
    /// <param name="gold">The amount of gold to add to inventory.</param>
    /// <returns>A boolean that indicates whether gold was sucessfully added or not</returns>
    public static bool AddGold(int gold)
    {
        bool addSuccessful = MonoSingleton<GlobalResourceManager>.Instance.inventory.AddResource(new ResourceRequirement(ResourceBase.GoldCoin, gold));
        // The resource display is refreshed even when adding fails.
        MonoSingleton<GlobalResourceManager>.Instance.ui.UpdateVisuals();

        return addSuccessful;
    }
}
