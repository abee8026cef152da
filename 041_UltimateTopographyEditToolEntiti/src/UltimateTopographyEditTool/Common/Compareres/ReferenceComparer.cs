/*
 * Compares Revit references through the IReferenceComparer from IoCContainer; every reference
 * hashes to 4, so hash-based collections decide matches through Equals alone.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Common.Compareres;

internal class ReferenceComparer : IEqualityComparer<Reference>
{
    private IReferenceComparer _comparer = IoCContainer.ReferenceComparer;

    public bool Equals(Reference x, Reference y)
    {
        return _comparer.Compare(x, y);
    }

    public int GetHashCode(Reference obj)
    {
        return 4;
    }
}
