namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;

// ReSharper disable ArrangeTypeModifiers
// ReSharper disable ArrangeTypeMemberModifiers
// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMethodReturnValue.Local
// ReSharper disable InvertIf
// ReSharper disable UseIndexedProperty
// ReSharper disable InvertIf
// ReSharper disable PossibleNullReferenceException

/// <summary>
/// Class that unions multiple boundary lines to planting area shape loop succession
/// </summary>
static class CurveLoopBuilder
{
    /// <summary>
    /// Method that unions multiple boundary lines to planting area shape loop succession
    /// </summary>
    /// <param name="allCurves">List of boundary lines that should unite.</param>
    /// <param name="makeOpen">Should planting area loop be open or not</param>
    /// <param name="tolerance">tolerance of looking for connections of polylines</param>
    /// <returns></returns>
    /// 
    public static IEnumerable<CurveLoop> BuildLoops(IList<Curve> allCurves, bool makeOpen,
        double? tolerance)
    {
        // Each inner list holds curves ordered end to start, ready for CurveLoop.Create.
        var joWines = new List<IList<Curve>>();
        // ReSharper disable once CompareOfFloatsByEqualityOperator
        double value = tolerance == null ? AppConfig.DefaultTolerance :
            tolerance.Value == 0.0 ? AppConfig.DefaultTolerance : tolerance.Value;
        // Works on a copy so the caller's list is not emptied.
        var copy = new List<Curve>(allCurves);
        while (copy.Count > 0)
        {
            var curve = copy[0];
            copy.Remove(curve);
            var list = new List<Curve>(){ curve };
            // Grows the chain one curve per pass until no remaining curve touches either end.
            while (_ConnectCurve(copy, list, makeOpen, value)) { }
            if (list.Count != 0) { joWines.Add(list); }
        }
        // Lazy: loops are built only when enumerated, and CurveLoop.Create throws if a chain's
        // curves do not connect.
        foreach (var value1 in joWines) yield return CurveLoop.Create(value1);
    }

    /// <summary>
    /// Method that creates new shape loop succession from another succession
    /// </summary>
    /// <param name="leftShapes">List of boundary lines from another succession.</param>
    /// <param name="resLoop">Resulting succession.</param>
    /// <param name="makeOpen">Should planting area loop be open or not</param>
    /// <param name="tolerance">tolerance of looking for connections of polylines</param>
    /// <returns></returns>
    /// 
    private static bool _ConnectCurve(IList<Curve> leftShapes, IList<Curve> resLoop, bool makeOpen,
        System.Double tolerance)
    {
        // An empty or null chain cannot be extended.
        if (!(resLoop?.Any() ?? default)) return false;
        var startC = resLoop.FirstOrDefault();
        var endC = resLoop.LastOrDefault();
        //find and connect in direct order
        for (int i = 0; i < leftShapes.Count; i++)
        {
            var currC = leftShapes[i];
            // ReSharper disable once PossibleNullReferenceException
            if (endC.GetEndPoint(1).DistanceTo(currC.GetEndPoint(0)) < tolerance)
            {
                resLoop.Add(currC);
                leftShapes.Remove(currC);
                return true;
            }
            // Prepend when the candidate ends where the chain starts.
            if (startC.GetEndPoint(0).DistanceTo(currC.GetEndPoint(1)) < tolerance)
            {
                resLoop.Insert(0, currC);
                leftShapes.Remove(currC);
                return true;
            }
            // Reversed joins are tried only for open loops; closed loops accept only curves
            // already in matching direction.
            if(!makeOpen) continue;
            // корректирует ошибки импортированных откытых контуров DWG 
            // (слипающиеся в одну точку концы разных делений одного контура)
            if (startC.GetEndPoint(0).DistanceTo(currC.GetEndPoint(0)) < tolerance)
            {
                resLoop.Insert(0, currC.CreateReversed());
                leftShapes.Remove(currC);
                return true;
            }
            if (endC.GetEndPoint(1).DistanceTo(currC.GetEndPoint(1)) < tolerance)
            {
                resLoop.Add(currC.CreateReversed());
                leftShapes.Remove(currC);
                return true;
            }
        }
        return false;
    }
}
