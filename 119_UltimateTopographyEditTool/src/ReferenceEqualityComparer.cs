using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ReferenceEqualityComparer : IEqualityComparer<Reference>
{
    private IReferenceComparer myReferenceComparer = ServiceContainer.ResolveReferenceComparer();

    public bool Equals(Reference x, Reference y)
    {
        return myReferenceComparer.Compare(x, y);
    }

    /// <summary>
    /// A constant hash puts every reference in one bucket, so lookups rely entirely on Equals
    /// through the comparer and run in linear time.
    /// </summary>
    public int GetHashCode(Reference obj)
    {
        return 1;
    }
}
