/*
 * Posts an error through Revit's failure handling whose only offered resolution deletes a
 * throwaway wall type created for that purpose. Initialise registers the error definition under a
 * fixed id with localised name and resolution text. It must run before PostAndCreateFakeElem posts
 * a message with that id. PostAndCreateFakeElem opens no transaction of its own, so the caller
 * must have one running for the duplicate and the post.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.MessageAttemptToModifyToposolidSketchNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

internal class MessageAttemptToModifyToposolidSketch : IMessageAttemptToModifyToposolidSketch
{
    /// <summary>
    /// A new Guid is built on each access, but with the same value, so Initialise and
    /// PostAndCreateFakeElem always use one id.
    /// </summary>
    private Guid _guid => new("563e1d6a-e0cb-436e-a1ac-ec6f70c7ba7e");
    public void Initialise()
    {
        var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

        var scopeBoxesErName = multiLangManager.GetValue(MultiLangKey.ScopeBoxesErName);
        var scopeBoxesErText = multiLangManager.GetValue(MultiLangKey.ScopeBoxesErText);
        FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_guid), FailureSeverity.Error,
                scopeBoxesErName)
            .AddResolutionType(
                FailureResolutionType.DeleteElements, scopeBoxesErText, typeof(DeleteElements));
    }
    public void PostAndCreateFakeElem(Document doc)
    {
        var wallToDelete = CreateElemToDelete(doc);
        var failureMessage = new FailureMessage(new FailureDefinitionId(_guid));
        failureMessage.AddResolution(FailureResolutionType.DeleteElements,
            DeleteElements.Create(doc, wallToDelete.Id));

        doc.PostFailure(failureMessage);
    }

    public Element CreateElemToDelete(Document doc)
    {
        var existingWallTypes = new FilteredElementCollector(doc).OfClass(typeof(WallType)).ToElements();
        // The document must hold at least one wall type. The first one found is copied under a
        // name no wall type uses yet.
        WallType baseWallType = (WallType)existingWallTypes.FirstOrDefault();
        var currentNames = existingWallTypes.Select(s => s.Name).ToList();
        var newName = CreateUniqueName("undo", currentNames);
        return baseWallType.Duplicate(newName);
    }
    
    private string CreateUniqueName(string baseName, List<string> currentNames)
    {
        var nameTaken =  currentNames.Any(x => x.Equals(baseName, StringComparison.Ordinal));
        if (!nameTaken)
        {
            return baseName;
        }

        // Same search as the first free name: undo, then undo_1 to undo_100, or null if every
        // candidate is taken.
        return Enumerable.Range(1, 100)
            .Select(s => $"{baseName}_{s}")
            .FirstOrDefault(x => !currentNames.Any(y => y.Equals(x, StringComparison.Ordinal)));
    }
    
    
}
