/*
 * Abstract subclass of the base placement helper that declares no members of its own; the gondola
 * helper derives from it.
 */
using RensaTro.Enums;
using UnityEngine;

namespace WorldGeneration.PostProcessing
{
    public abstract class ShipmentBuildingPositionHelper : BaseBuildingPositionHelper
    {
    }
}
