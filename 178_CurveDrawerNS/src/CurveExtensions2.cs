using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// The keys that move the selected curves, and the reversal of a draft so that its start becomes
/// its end.
/// </summary>
internal static class CurveExtensions2
{
    public static List<ArrowKey> GetArrowKeys()
    {
        return new List<ArrowKey> { ArrowKey.Left, ArrowKey.Up, ArrowKey.Right, ArrowKey.Down };
    }

    /// <summary>
    /// Reverses the draft's curves (each curve and their order) and its four guide lines (each
    /// line, the first swapped with the fourth and the second with the third).
    /// </summary>
    public static void ReverseCurves(CurveDraftState draft)
    {
        draft.curves = draft.curves.Reverse().Select(x => x.CreateReversed()).ToList();
        var first = draft.firstLine;
        var second = draft.secondLine;
        draft.firstLine = draft.fourthLine?.CreateReversed() as Line;
        draft.secondLine = draft.thirdLine?.CreateReversed() as Line;
        draft.thirdLine = second?.CreateReversed() as Line;
        draft.fourthLine = first?.CreateReversed() as Line;
    }
}
