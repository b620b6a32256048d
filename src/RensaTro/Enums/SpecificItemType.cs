/*
 * Concrete items and wildcard filters share one id range, 4000 to 4017. None sits just below the
 * wildcard run and every concrete item comes after it.
 */
using System.Collections.Generic;

namespace RensaTro.Enums
{
    /// <summary>
    /// NoItem through WildCardAnyValidItem must stay one unbroken run of ids: route selection
    /// treats every id inside it as a wildcard and every id outside it as a concrete item.
    /// </summary>
    public class SpecificItemType : EnumBase
    {
        public static readonly SpecificItemType None = new SpecificItemType(4000);
        /// <summary>
        /// The wildcard run starts here at 4001; for example 4003, WildCardAnyOre, falls inside
        /// 4001 to 4007.
        /// </summary>
        public static readonly SpecificItemType NoItem = new SpecificItemType(4001);
        public static readonly SpecificItemType WildCardAnyIngot = new SpecificItemType(4002);
        public static readonly SpecificItemType WildCardAnyOre = new SpecificItemType(4003);
        public static readonly SpecificItemType WildCardAnyMaterial = new SpecificItemType(4004);
        public static readonly SpecificItemType WildCardAnyHeatSource = new SpecificItemType(4005);
        public static readonly SpecificItemType WildCardAnyFinishedItem = new SpecificItemType(4006);
        /// <summary>
        /// The run ends at 4007. Ids are stored in definitions and save data, so a new wildcard
        /// placed inside the run would renumber GoldCoin and every later item in those files.
        /// </summary>
        public static readonly SpecificItemType WildCardAnyValidItem = new SpecificItemType(4007);
        /// <summary>
        /// The first concrete item, 4008, directly after the wildcard run; new items go after 4017.
        /// </summary>
        public static readonly SpecificItemType GoldCoin = new SpecificItemType(4008);
        public static readonly SpecificItemType Coal = new SpecificItemType(4009);
        public static readonly SpecificItemType Charcoal = new SpecificItemType(4010);
        public static readonly SpecificItemType Coke = new SpecificItemType(4011);
        public static readonly SpecificItemType Diamond = new SpecificItemType(4012);
        public static readonly SpecificItemType Ruby = new SpecificItemType(4013);
        public static readonly SpecificItemType Broadsword = new SpecificItemType(4014);
        public static readonly SpecificItemType FailedAlloy = new SpecificItemType(4015);
        public static readonly SpecificItemType Arrow = new SpecificItemType(4016);
        public static readonly SpecificItemType Sword = new SpecificItemType(4017);

        private SpecificItemType(long id) : base(id)
        {
        }

        /// <summary>
        /// Returns each field's name with its id, for example ("Coal", 4009), wildcards included.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, long>> GetKeyValuePairs() => GetKeyValuePairs<SpecificItemType>();
    }
}
