/*
 * Decides whether two references point at the same thing. Both element ids and linked element ids
 * must match. When both references are import instances, either directly or inside a link, their
 * stable string forms must also be equal. The document is re-read from the current state on every
 * comparison.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ReferenceComparerNS;

public class ReferenceComparer : IReferenceComparer
{
  private Document _doc;

  public bool Compare(Reference reference1, Reference reference2)
  {
    _doc = IoCContainer.CurrentState.Document;
    
    // A null reference never matches, not even another null.
    if (reference1 is null || reference2 is null)
      return false;
    if(!CompareIds(reference1, reference2))
      return false;
    // Matching ids are enough for ordinary elements. For import instances, references to different
    // geometry inside the same instance share ids, so the stable representation is compared.
    if (AreImportInstances(reference1, reference2))
      return FullCompare(reference1, reference2);
    return true;      
  }

  private bool FullCompare(Reference reference1, Reference reference2)
  {
    var stableReference1 = reference1.ConvertToStableRepresentation(_doc);
    var stableReference2 = reference2.ConvertToStableRepresentation(_doc);
    
    return stableReference1.Equals(stableReference2);
  }

  private bool CompareIds(Reference reference1, Reference reference2)
  {
    return reference1.ElementId.Equals(reference2.ElementId) && reference1.LinkedElementId.Equals(reference2.LinkedElementId);
  }

  private bool AreImportInstances(Reference reference1, Reference reference2)
  {
    var importInstance = _doc.GetElement(reference1) as ImportInstance;
    var importInstance2 = _doc.GetElement(reference2) as ImportInstance;

    if (importInstance is not null && importInstance2 is not null)
      return true;
    
    // A reference whose element is a link counts only if the element it names inside the link
    // document is an ImportInstance. A link with no loaded document yields false through the
    // null-conditional call.
    return IsImportInstanceInLink(reference1) && IsImportInstanceInLink(reference2);
  }

  private bool IsImportInstanceInLink(Reference reference1)
  {
    var linkedInstance = _doc.GetElement(reference1) as RevitLinkInstance;
    if (linkedInstance is null)
      return false;
    
    return linkedInstance.GetLinkDocument()?.GetElement(reference1.LinkedElementId) is ImportInstance;
  }
}
