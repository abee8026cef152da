/*
 * Decides whether two references point to the same thing. Both must be non-null and share
 * ElementId and LinkedElementId. When both resolve to import instances, either in the host or
 * inside links, the stable string forms must also be equal, which tells apart different parts of
 * the same instance. The document is read afresh on each call.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;

public class ReferenceComparer : IReferenceComparer
{
    private Document? _doc;

    public bool Compare(Reference? reference1, Reference? reference2)
    {
        // Refreshed before any helper runs, since they all read _doc.
        _doc = IoCContainer.CurrentState.Document;
        if (reference1 == null || reference2 == null)
            return false;
        if (!CompareIds(reference1, reference2))
            return false;
        if (AreImportInstances(reference1, reference2))
            return FullCompare(reference1, reference2);
        return true;
    }

    private bool FullCompare(Reference reference1, Reference reference2)
    {
        // The stable string form also identifies the referenced geometry, so two faces of one
        // import instance compare unequal here even though their ids match.
        return reference1.ConvertToStableRepresentation(_doc).Equals(reference2.ConvertToStableRepresentation(_doc));
    }

    private bool CompareIds(Reference reference1, Reference reference2)
    {
        // LinkedElementId must match too, so different elements inside the same link instance stay
        // distinct.
        if (reference1.ElementId.Equals(reference2.ElementId))
            return reference1.LinkedElementId.Equals(reference2.LinkedElementId);
        return false;
    }

    private bool AreImportInstances(Reference? reference1, Reference? reference2)
    {
        var firstElement = _doc.GetElement(reference1);
        var secondElement = _doc.GetElement(reference2);


        if (firstElement is ImportInstance && secondElement is ImportInstance)
            return true;
        // Host import instances are handled above; here both references must be import instances
        // inside links, and a mixed pair returns false.
        if (IsImportInstanceInLink(reference1))
            return IsImportInstanceInLink(reference2);

        return false;
    }

    private bool IsImportInstanceInLink(Reference? reference1)
    {
        var element = _doc.GetElement(reference1) as RevitLinkInstance;
        if (element == null)
            return false;
        // An unloaded link, whose GetLinkDocument returns null, holds no import instance.
        var e = element.GetLinkDocument()?.GetElement(reference1.LinkedElementId) as ImportInstance;
        return e != null;
    }
}
