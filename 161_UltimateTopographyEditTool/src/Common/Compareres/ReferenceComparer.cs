/*
 * Equates Revit references by delegating to the comparer taken from IoCContainer.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Common.Compareres;
internal class ReferenceComparer : IEqualityComparer<Reference>
{
    private readonly IReferenceComparer _comparer = IoCContainer.ReferenceComparer;
    public bool Equals(Reference x, Reference y)
    {
        return _comparer.Compare(x, y);
    }

    public int GetHashCode(Reference obj)
    {
        // Every reference gets hash code 0, so hash-based collections compare each pair through
        // Equals.
        return 0;
    }
}
