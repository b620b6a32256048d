/*
 * Names the road id 2001, which deletes roads. GetKeys yields only the field names, here just
 * "DeleteRoad".
 */
using System.Collections.Generic;
using System.Linq;

namespace RensaTro.Enums
{
    public class RoadType : EnumBase
    {
        public static readonly RoadType DeleteRoad = new RoadType(2001);

        private RoadType(long id) : base(id)
        {
        }

        public static IEnumerable<string> GetKeys() => GetKeyValuePairs<RoadType>().Select(p => p.Key);
    }
}
