/*
 * Names the item kinds with ids 3000 to 3010. The constructor is private, so these eleven fields
 * are the only ItemType values there are.
 */
using System.Collections.Generic;

namespace RensaTro.Enums
{
    public class ItemType : EnumBase
    {
        /// <summary>
        /// None holds an id of its own, 3000, so it can be told apart from a zero or missing id.
        /// </summary>
        public static readonly ItemType None = new ItemType(3000);
        public static readonly ItemType Log = new ItemType(3001);
        public static readonly ItemType Ingot = new ItemType(3002);
        public static readonly ItemType Grip = new ItemType(3003);
        public static readonly ItemType Ore = new ItemType(3004);
        public static readonly ItemType Scrap = new ItemType(3005);
        public static readonly ItemType Blade = new ItemType(3006);
        public static readonly ItemType Nails = new ItemType(3007);
        public static readonly ItemType Helmet = new ItemType(3008);
        public static readonly ItemType Ring = new ItemType(3009);
        public static readonly ItemType Rail = new ItemType(3010);

        private ItemType(long id) : base(id)
        {
        }

        /// <summary>
        /// Gives one pair per public static ItemType field, such as ("Log", 3001); the key is the
        /// field name, so renaming a field changes the key.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, long>> GetKeyValuePairs() => GetKeyValuePairs<ItemType>();
    }
}
