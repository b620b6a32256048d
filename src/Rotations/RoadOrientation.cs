/*
 * Road tile shapes covering straight, junction, corner and standalone pieces, numbered in
 * declaration order from zero.
 */
namespace Rotations
{
    public enum RoadOrientation
    {
        StraightRoad,
        TRoad,
        LRoad,
        CrossRoad,
        OneCornerRoad,
        TwoCornersRoad,
        ThreeCornersRoad,
        SingleSideRoad,
        LFullRoad,
        FullRoad,
        EndRoad,
        StandaloneRoad,
        CornerSideRoad,
        CornerSideRoadMirror,
        TwoCornersRoadDiagonal
    }
}
