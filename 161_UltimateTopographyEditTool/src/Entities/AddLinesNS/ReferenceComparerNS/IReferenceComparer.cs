/*
 * Public contract deciding whether two Revit references count as equal.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS
{
    public interface IReferenceComparer
    {
        bool Compare(Reference reference1, Reference reference2);
    }
}
