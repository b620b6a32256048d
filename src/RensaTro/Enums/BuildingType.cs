/*
 * Defines the shipped building types as static instances of an EnumBase subclass, each built with
 * a fixed long id. Because the constructor is private, the fields declared here are the only
 * instances that exist. GetKeys reads their keys back through the base class's GetKeyValuePairs.
 */
using System.Collections.Generic;
using System.Linq;

namespace RensaTro.Enums
{
    /// <summary>
    /// Building ids are a 2 and eleven digits, the form TutorialManager recognises a building id by.
    /// </summary>
    public class BuildingType : EnumBase
    {
        /// <summary>
        /// Ids run consecutively in declaration order, from 200000001001 here to 200000001029 for
        /// Decor.
        /// </summary>
        public static readonly BuildingType Marketplace = new BuildingType(200000001001);
        public static readonly BuildingType RecreationArea = new BuildingType(200000001002);
        public static readonly BuildingType ArchitectAtelier = new BuildingType(200000001003);
        /// <summary>
        /// Each abandoned variant takes the id right after its working building; for example,
        /// Harbor is 200000001005 and HarborAbandoned is 200000001006.
        /// </summary>
        public static readonly BuildingType ArchitectAtelierAbandoned = new BuildingType(200000001004);
        public static readonly BuildingType Harbor = new BuildingType(200000001005);
        public static readonly BuildingType HarborAbandoned = new BuildingType(200000001006);
        public static readonly BuildingType Bazaar = new BuildingType(200000001007);
        public static readonly BuildingType BazaarAbandoned = new BuildingType(200000001008);
        public static readonly BuildingType Gondola = new BuildingType(200000001009);
        public static readonly BuildingType GondolaAbandoned = new BuildingType(200000001010);
        public static readonly BuildingType Woodsaw = new BuildingType(200000001011);
        public static readonly BuildingType Lumberyard = new BuildingType(200000001012);
        public static readonly BuildingType Quarry = new BuildingType(200000001013);
        public static readonly BuildingType Mine = new BuildingType(200000001014);
        public static readonly BuildingType Kiln = new BuildingType(200000001015);
        public static readonly BuildingType ForgeStation = new BuildingType(200000001016);
        public static readonly BuildingType AlloyStation = new BuildingType(200000001017);
        public static readonly BuildingType RefinementStation = new BuildingType(200000001018);
        public static readonly BuildingType Workbench = new BuildingType(200000001019);
        public static readonly BuildingType FastenerStation = new BuildingType(200000001020);
        public static readonly BuildingType FletcherStation = new BuildingType(200000001021);
        public static readonly BuildingType Armory = new BuildingType(200000001022);
        public static readonly BuildingType JewelryStation = new BuildingType(200000001023);
        public static readonly BuildingType RecyclingStation = new BuildingType(200000001024);
        public static readonly BuildingType MaterialFoundry = new BuildingType(200000001025);
        public static readonly BuildingType StorageCrate = new BuildingType(200000001026);
        public static readonly BuildingType NoticeBoard = new BuildingType(200000001027);
        public static readonly BuildingType RailwayStation = new BuildingType(200000001028);
        /// <summary>
        /// The last id in use is 200000001029, so the next unused id in the sequence is
        /// 200000001030.
        /// </summary>
        public static readonly BuildingType Decor = new BuildingType(200000001029);

        /// <summary>
        /// Private, so no instances can be created outside these fields; the id goes to the
        /// EnumBase constructor.
        /// </summary>
        private BuildingType(long id) : base(id)
        {
        }

        /// <summary>
        /// Returns only the keys of the pairs that EnumBase.GetKeyValuePairs produces for this
        /// type.
        /// </summary>
        public static IEnumerable<string> GetKeys() => GetKeyValuePairs<BuildingType>().Select(p => p.Key);
    }
}
