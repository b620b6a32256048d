using System.Collections.Generic;

namespace RensaTro.Enums
{
    public class ItemType : EnumBase
    {
        public static readonly ItemType None = new ItemType(3000);
        public static readonly ItemType Log = new ItemType(3001);
        public static readonly ItemType Ingot = new ItemType(3002);
        public static readonly ItemType Grip = new ItemType(3003);

        private ItemType(long id) : base(id)
        {
        }

        public static IEnumerable<KeyValuePair<string, long>> GetKeyValuePairs() => GetKeyValuePairs<ItemType>();
    }
}
