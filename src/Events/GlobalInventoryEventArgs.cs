/*
 * Event arguments that pair a resource with an integer amount, set once in the constructor.
 */
using System;
using RensaTro.Items;

namespace Events
{
    public class GlobalInventoryEventArgs : EventArgs
    {
        public ResourceBase Resource { get; }
        public int Amount { get; }
        public GlobalInventoryEventArgs(ResourceBase resource, int amount)
        {
            Resource = resource;
            Amount = amount;
        }
    }
}
