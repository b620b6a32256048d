/*
 * Keeps the game-wide resource inventory, a ResourceManager built as global so that it skips
 * capacity checks. Start creates it and subscribes to the EventManager's UpdateGlobalInventory
 * event, and each signed amount from that event is applied here. The save system stores the
 * contents as a list of requirements and adds them back on load.
 */
using RensaTro.Items;
using RensaTro.SaveSystem;
using Events;

namespace RensaTro
{
    public class GlobalResourceManager : MonoSingleton<GlobalResourceManager>, ISaveSystemEntity
    {
        public ResourceManager inventory;

        public GlobalResourcesUIController ui;

        public void Start()
        {
            inventory = new ResourceManager(true);

            MonoSingleton<EventManager>.Instance.UpdateGlobalInventory += GlobalInventoryChanged;
        }

        private void GlobalInventoryChanged(object sender, GlobalInventoryEventArgs e)
        {
            MonoSingleton<EventManager>.Instance.CallGlobalInventoryChangedEvent(e.Resource, e.Amount);

            // Negative amounts are removals, and the removal takes a positive count, so an amount
            // of -3 removes 3.
            if (e.Amount < 0)
            {
                inventory.RemoveResource(new ResourceRequirement(e.Resource, -e.Amount));
                return;
            }

            inventory.AddResource(new ResourceRequirement(e.Resource, e.Amount));
        }

        public object OnSave()
        {
            return inventory.GetAsList();
        }

        public void OnLoad(SaveData saveData)
        {
            // Loaded entries are added on top of whatever the inventory already holds.
            foreach (ResourceRequirement resource in saveData.globalInventory)
            {
                inventory.AddResource(resource);
            }
        }
    }
}
