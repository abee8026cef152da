using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ReferenceEqualityComparer : IEqualityComparer<Reference>
{
    private IReferenceComparer referenceComparer= ServiceLocator.GetReferenceComparer();

    public bool Equals(Reference firstReference, Reference secondReference)=>referenceComparer.Compare(firstReference,secondReference);

    /// <summary>
    /// A constant hash puts every reference in one bucket, so hashed lookups rely on Equals alone
    /// and take linear time.
    /// </summary>
    public int GetHashCode(Reference obj) => 1;
}
