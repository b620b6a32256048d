using RensaTro.Enums;
using RensaTro.Items.Buildings;
using UnityEngine;
using WorldGeneration.Bootstrappers;
using WorldGeneration.Bootstrappers.Types;

namespace WorldGeneration.PostProcessing
{
    /// <summary>
    /// Shared base for shipment-style buildings; it adds nothing to BaseBuildingPositionHelper.
    /// </summary>
    public abstract class ShipmentBuildingPositionHelper : BaseBuildingPositionHelper
    {
    }
}
