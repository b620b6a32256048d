/*
 * A Harbor that differs only in reporting the Bazaar building type id.
 */
using System;
using RensaTro.Enums;
using UnityEngine;

namespace RensaTro.Buildings
{
    public class Bazaar : Harbor
    {
        [field: NonSerialized]
        public override long BuildingTypeId { get; set; } = (long)BuildingType.Bazaar;
    }
}
