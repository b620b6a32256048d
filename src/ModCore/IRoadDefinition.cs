/*
 * Extends the shared grid type with a road's id, gold cost, traffic capacity and placement flags.
 */
namespace ModCore
{
    public interface IRoadDefinition : IGridTypeDefinition
    {
        long RoadTypeId { get; }
        int GoldCost { get; }
        int TrafficCapacity { get; }
        bool BridgeAllowed { get; }
        bool ShowInBuildingBar { get; }
    }
}
