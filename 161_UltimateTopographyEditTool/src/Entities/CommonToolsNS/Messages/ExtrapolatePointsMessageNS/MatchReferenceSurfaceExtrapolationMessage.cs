/*
 * Asks the user, through Revit's failure dialog, whether to go on with reference-surface
 * extrapolation, and turns the answer into a NotCoverResult. Initialise registers a warning
 * definition under a fixed id. PostAndCreateFakeElem then works inside a transaction group: it
 * duplicates a wall type as a throwaway element, posts a warning whose DeleteElements resolution
 * targets it, and commits. Whether that element survives the commit shows which resolution was
 * taken. Rolling back the group then discards all of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ExtrapolatePointsMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

internal class MatchReferenceSurfaceExtrapolationMessage
{
    
    /// <summary>
    /// Builds the same id on every access, so the definition registered in Initialise matches every
    /// message posted later.
    /// </summary>
    private Guid _guid => new Guid("70adc990-4561-43d8-a3b1-72d2f30eca70");
    public void Initialise()
    {
        var id = new FailureDefinitionId(_guid);
        var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
        var failureDefinition = FailureDefinition.CreateFailureDefinition(id, FailureSeverity.Warning,
            multiLangManager.GetValue(MultiLangKey.SomeToposolidNotCoverTitle)); 
        failureDefinition.AddResolutionType(FailureResolutionType.DeleteElements,
                multiLangManager.GetValue(MultiLangKey.ScopeBoxesErText),
                typeof(DeleteElements));
    }


    /// <summary>
    /// Rolling back the group undoes the duplicated wall type whatever the outcome, so only the
    /// returned result is kept.
    /// </summary>
    public NotCoverResult PostAndCreateFakeElem(Document doc, IList<ElementId> idsToShow)
    {
        using TransactionGroup tg = new TransactionGroup(doc);
        tg.Start("Post and remove fake wall");
        var result = GetResult(doc, idsToShow);
        tg.RollBack();
        return result;
    }

    private NotCoverResult GetResult(Document doc, IList<ElementId> idsToShow)
    {
        using var transaction = new Transaction(doc);
        
        transaction.Start("Post and remove fake wall");
        
        var wallToDelete = CreateElemToDelete(doc);
        var id = wallToDelete.Id;
        
        var failureMessage = new FailureMessage(new FailureDefinitionId(_guid));

        failureMessage.AddResolution(FailureResolutionType.DeleteElements,
            DeleteElements.Create(doc, wallToDelete.Id));

        if (idsToShow.Any())
        {
            failureMessage.SetFailingElements(idsToShow);
        }

        doc.PostFailure(failureMessage);
        
        // Committing runs failure processing, which shows the posted warning and highlights the
        // failing elements when any were passed.
        var status = transaction.Commit();

        if (status.Equals(TransactionStatus.RolledBack))
        {
            return NotCoverResult.Unknown;
        }

        // If the DeleteElements resolution was chosen, the wall type is gone and the result is No.
        // If it still exists, the result is Yes.
        return IsIdValid(doc, id) ? NotCoverResult.Yes : NotCoverResult.No;
    }
    
    private bool IsIdValid(Document doc, ElementId id)
    {
        var elem = doc.GetElement(id);
        if (elem is null)
        {
            return false;
        }

        return elem.IsValidObject;
    }

    public Element CreateElemToDelete(Document doc)
    {
        var existingWallTypes = new FilteredElementCollector(doc).OfClass(typeof(WallType)).ToElements();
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

        // Tries undo_1 through undo_100 in order. For example, with undo and undo_1 taken it
        // returns undo_2. If every candidate is taken, FirstOrDefault yields null.
        return Enumerable.Range(1, 100)
            .Select(s => $"{baseName}_{s}")
            .FirstOrDefault(x => !currentNames.Any(y => y.Equals(x, StringComparison.Ordinal)));
    }

}
