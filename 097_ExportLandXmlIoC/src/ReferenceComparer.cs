namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Compares Revit references by element id and linked element id only, so two references to the
/// same element, even to different faces of it, count as equal.
/// </summary>
internal sealed class ReferenceComparer : IEqualityComparer<Reference>
{
    public bool Equals(Reference x, Reference y)
    {
        if (x is null && y is null)
        {
            return true;
        }

        if (x is null || y is null)
        {
            return false;
        }

        return x.ElementId.Equals(y.ElementId) && x.LinkedElementId.Equals(y.LinkedElementId);
    }

    public int GetHashCode(Reference obj)
    {
        int? elementHash = obj?.ElementId.GetHashCode();
        int? linkedHash = obj?.LinkedElementId.GetHashCode();
        // The hash is the sum of the two id hashes, so equal references always hash alike.
        return elementHash.Value + linkedHash.Value;
    }
}
