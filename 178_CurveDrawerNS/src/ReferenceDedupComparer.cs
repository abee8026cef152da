using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using CurveDrawerNS.Entities.PreviewCurveDrawerNS.DrawersNS.PreviewDrawerInstanceFactoryNS.Instances.ReferencePerviewDrawerNS.ReferenceComparerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class ReferenceDedupComparer : IEqualityComparer<Reference>
{
    public ReferenceDedupComparer(IReferenceComparer refComparer)
    {
        _refComparer = refComparer;
    }

    private readonly IReferenceComparer _refComparer;

    public bool Equals(Reference x, Reference y)
    {
        var res = _refComparer.Compare(x, y);
        return res;
    }

    /// <summary>
    /// All hash codes are equal, so every comparison goes through Equals; this keeps deduplication
    /// correct when the comparer treats differing references as equal, at the cost of linear
    /// lookups.
    /// </summary>
    public int GetHashCode(Reference x) => 1;
}
