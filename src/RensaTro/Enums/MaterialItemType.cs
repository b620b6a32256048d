/*
 * Names the material kinds with ids 5000 to 5010 and lists the ids of the ones that count as
 * metals.
 */
using System.Collections.Generic;

namespace RensaTro.Enums
{
    public class MaterialItemType : EnumBase
    {
        public static readonly MaterialItemType None = new MaterialItemType(5000);
        public static readonly MaterialItemType Oak = new MaterialItemType(5001);
        public static readonly MaterialItemType Copper = new MaterialItemType(5002);
        public static readonly MaterialItemType Iron = new MaterialItemType(5003);
        public static readonly MaterialItemType Silver = new MaterialItemType(5004);
        public static readonly MaterialItemType Gold = new MaterialItemType(5005);
        public static readonly MaterialItemType Bronze = new MaterialItemType(5006);
        public static readonly MaterialItemType Steel = new MaterialItemType(5007);
        public static readonly MaterialItemType RoseGold = new MaterialItemType(5008);
        public static readonly MaterialItemType Platinum = new MaterialItemType(5009);
        public static readonly MaterialItemType Titanium = new MaterialItemType(5010);

        /// <summary>
        /// Holds plain ids, each converted through EnumBase's implicit long operator; None and Oak
        /// are left out. Static fields initialise in the order they are written, so the fields
        /// above are already set here. Placed above them, it would convert null and throw.
        /// </summary>
        public static readonly List<long> Metals = new List<long>
        {
            Copper, Iron, Silver, Gold, Bronze, Steel, RoseGold, Platinum, Titanium
        };

        private MaterialItemType(long id) : base(id)
        {
        }

        /// <summary>
        /// Only fields typed MaterialItemType are picked, so Metals, a List&lt;long&gt;, never
        /// shows up among the pairs.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, long>> GetKeyValuePairs() => GetKeyValuePairs<MaterialItemType>();
    }
}
