/*
 * Posts a warning that highlights given elements and offers a delete resolution aimed at a
 * temporary wall type made for that purpose. Init registers the definition under a fixed GUID;
 * Post duplicates the first wall type in the document under an unused name, attaches its id to the
 * DeleteElements resolution and marks idsToHighlight as failing. Post changes the document, so it
 * needs an open transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CanNotRebuildOpeningsMessageNS;

internal class CanNotRebuildOpeningsMessage : ICanNotRebuildOpeningsMessage
{
    private System.Guid _guid = new System.Guid("02FF7695-07CD-49CE-B96E-69C203DF723F");

    public void Init()
    {
        IMultiLangManager multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

        Autodesk.Revit.DB.FailureDefinition.CreateFailureDefinition(new Autodesk.Revit.DB.FailureDefinitionId(_guid),
            Autodesk.Revit.DB.FailureSeverity.Warning, multiLangManager.GetValue(MultiLangKey.CanNotRebuildOpeningsMsg))
            .AddResolutionType(Autodesk.Revit.DB.FailureResolutionType.DeleteElements, multiLangManager.GetValue(MultiLangKey.CanNotRebuildOpeningsResolve), typeof(DeleteElements));
    }

    public void Post(Autodesk.Revit.DB.Document doc, IList<Autodesk.Revit.DB.ElementId> idsToHighlight)
    {
        Element elemToDelete = CreateElemToDelete(doc);
        Autodesk.Revit.DB.FailureMessage fm = new Autodesk.Revit.DB.FailureMessage(new Autodesk.Revit.DB.FailureDefinitionId(_guid));
        fm.AddResolution(Autodesk.Revit.DB.FailureResolutionType.DeleteElements, DeleteElements.Create(doc, elemToDelete.Id));
        fm.SetFailingElements(idsToHighlight);
        doc.PostFailure(fm);
    }

    private Autodesk.Revit.DB.Element CreateElemToDelete(Autodesk.Revit.DB.Document doc)
    {
        // The first wall type is the one copied, and every wall type name is gathered so the
        // copy's name clashes with none of them.
        IList<Element> wallTypes = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.WallType)).ToElements();
        Autodesk.Revit.DB.WallType wallType = (Autodesk.Revit.DB.WallType)wallTypes.FirstOrDefault();
        List<string> currentNames = wallTypes.Select(s => s.Name).ToList();
        string name = CreateUniqueName("uteTmpName", currentNames);
        return wallType.Duplicate(name);
    }

    private string CreateUniqueName(string baseName, List<string> currentNames)
    {
        // Example: if the names include uteTmpName and uteTmpName 1, the base name is taken,
        // suffix 1 is taken, and uteTmpName 2 is returned. If the base and all suffixes 1 to 100
        // are taken, FirstOrDefault gives null.
        if (!currentNames.Any(x => x.Equals(baseName, System.StringComparison.Ordinal)))
            return baseName;
        return Enumerable.Range(1, 100).Select(s => $"{baseName} {s}")
            .FirstOrDefault(x => currentNames.All(y => !y.Equals(x, System.StringComparison.Ordinal)));
    }
}
