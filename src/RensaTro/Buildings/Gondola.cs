/*
 * A Harbor that only reports the Gondola building type id.
 */
using RensaTro.Enums;
using UnityEngine;

namespace RensaTro.Buildings
{
    public class Gondola : Harbor
    {
        public override long BuildingTypeId { get; set; } = (long)BuildingType.Gondola;
    }
}
