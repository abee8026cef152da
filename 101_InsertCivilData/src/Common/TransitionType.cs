/*
 * Combinations of spiral and arc pieces that a transition can consist of, with Nothing meaning no
 * piece.
 */
namespace InsertCivilData.Common
{
    internal enum TransitionType
    {
        SpiralArcSpiral,
        SpiralArc,
        ArcSpiral,
        SpiralSpiral,
        SpiralIn,
        SpiralOut,
        Arc,
        Nothing
    }
}
