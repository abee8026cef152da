/*
 * Keeps two lists of element–curve pairs and a list of element ids. SetPrimary and SetSecondary
 * keep one pair per element, and the getters hand out the live lists, so callers' changes go
 * straight into the store.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

sealed class CurveRecordStore
{
    readonly IList<(Element, Curve)> undoManager;
    readonly IList<(Element, Curve)> redoManager;

    readonly IList<ElementId> elementsToDeleted;


    public CurveRecordStore()
    {
        redoManager = new List<(Element, Curve)>();
        undoManager = new List<(Element, Curve)>();

        elementsToDeleted = new List<ElementId>();
    }

    

    public IList<(Element, Curve)> GetPrimaryPairs() => undoManager;

    public IList<(Element, Curve)> GetSecondaryPairs() => redoManager;

    public IList<ElementId> GetElementIds() => elementsToDeleted;


    public void SetPrimary((Element, Curve) x)
    {
        // When no pair matches, FirstOrDefault yields a default tuple whose Item1 is null, so
        // nothing is removed. A matching pair is removed, and the new pair goes to the end.
        var curveInHistory = undoManager.FirstOrDefault(y => y.Item1 == x.Item1);
        if (curveInHistory.Item1 is not null)
            GetPrimaryPairs().Remove(curveInHistory);

        GetPrimaryPairs().Add(x);
    }

    public void SetSecondary((Element, Curve) x)
    {
        var curveInHistory = redoManager.FirstOrDefault(y => y.Item1 == x.Item1);
        if (curveInHistory.Item1 is not null)
            GetSecondaryPairs().Remove(curveInHistory);

        GetSecondaryPairs().Add(x);
    }

}
