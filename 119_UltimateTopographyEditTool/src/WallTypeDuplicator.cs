using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Duplicates a wall type and posts a failure that offers deleting that duplicate.
/// </summary>
internal sealed class WallTypeDuplicator : IDocumentInitializer
{
    private Guid GetFailureDefinitionId()
    {
        return new Guid(StringResolver.Lookup2(-1193615408));
    }

    public void PrepareFor(Document document)
    {
        // DuplicateWallType throws if the document has no wall type, because the first type is
        // then null.
        Element element = DuplicateWallType(document);
        // Define the custom failure.
        FailureMessage deleteElemMessage =
          new FailureMessage(new FailureDefinitionId(GetFailureDefinitionId()));
        // Design the resolution, that is to delete the offending element.
        deleteElemMessage.AddResolution(FailureResolutionType.DeleteElements,
          DeleteElements.Create(document, element.Id));
        // Use the document for posting a failure, not the failures accessor.
        document.PostFailure(deleteElemMessage);
    }

    public Element DuplicateWallType(Document document)
    {
        // Pick the first walltype 
        IList<Element> wallTypes = new FilteredElementCollector(document).OfClass(typeof(WallType)).ToElements();
        var firstWallType = (WallType)wallTypes.FirstOrDefault();

        // Duplicate the walltype and give it back
        var name = CreateUniqueName(StringResolver.Lookup2(-1193617182), wallTypes.Select(o => o.Name).ToList());
        return firstWallType.Duplicate(name);
    }

    private string CreateUniqueName(string baseName, List<string> existingNames)
    {
        // Base name used unchanged when free; otherwise a number is appended, e.g. existing "A"
        // and "A0" give "A1".
        if (existingNames.All(name => name != baseName))
            return baseName;
        return Enumerable.Range(0, int.MaxValue)
            .Select(index => baseName + index)
            .FirstOrDefault(name => !existingNames.Contains(name));
    }
}
