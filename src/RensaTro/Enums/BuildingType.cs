using System.Collections.Generic;
using System.Linq;

namespace RensaTro.Enums
{
    public class BuildingType : EnumBase
    {
        public static readonly BuildingType Marketplace = new BuildingType(1001);
        public static readonly BuildingType RecreationArea = new BuildingType(1002);
        public static readonly BuildingType ArchitectAtelier = new BuildingType(1003);
        public static readonly BuildingType ArchitectAtelierAbandoned = new BuildingType(1004);
        public static readonly BuildingType Harbor = new BuildingType(1005);
        public static readonly BuildingType HarborAbandoned = new BuildingType(1006);
        public static readonly BuildingType Bazaar = new BuildingType(1007);
        public static readonly BuildingType BazaarAbandoned = new BuildingType(1008);
        public static readonly BuildingType Gondola = new BuildingType(1009);
        public static readonly BuildingType GondolaAbandoned = new BuildingType(1010);
        public static readonly BuildingType Woodsaw = new BuildingType(1011);
        public static readonly BuildingType Lumberyard = new BuildingType(1012);
        public static readonly BuildingType Quarry = new BuildingType(1013);
        public static readonly BuildingType Mine = new BuildingType(1014);
        public static readonly BuildingType Kiln = new BuildingType(1015);
        public static readonly BuildingType ForgeStation = new BuildingType(1016);
        public static readonly BuildingType AlloyStation = new BuildingType(1017);
        public static readonly BuildingType RefinementStation = new BuildingType(1018);
        public static readonly BuildingType Workbench = new BuildingType(1019);
        public static readonly BuildingType FastenerStation = new BuildingType(1020);
        public static readonly BuildingType FletcherStation = new BuildingType(1021);
        public static readonly BuildingType Armory = new BuildingType(1022);
        public static readonly BuildingType JewelryStation = new BuildingType(1023);
        public static readonly BuildingType RecyclingStation = new BuildingType(1024);
        public static readonly BuildingType MaterialFoundry = new BuildingType(1025);
        public static readonly BuildingType StorageCrate = new BuildingType(1026);
        public static readonly BuildingType NoticeBoard = new BuildingType(1027);
        public static readonly BuildingType RailwayStation = new BuildingType(1028);
        public static readonly BuildingType Decor = new BuildingType(1029);

        private BuildingType(long id) : base(id)
        {
        }

        public static IEnumerable<string> GetKeys() => GetKeyValuePairs<BuildingType>().Select(p => p.Key);
    }
}
