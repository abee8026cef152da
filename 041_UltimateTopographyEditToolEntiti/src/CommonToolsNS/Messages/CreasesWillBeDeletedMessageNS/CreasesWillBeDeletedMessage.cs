/*
 * Registers a custom Revit failure and posts it as a failure message inside a transaction group
 * that is always rolled back. Init must run before Post, because both use the same GUID for the
 * failure definition. Post stores the document and duplicates a wall type, so the DeleteElements
 * resolution has an element to target. It then posts the failure, optionally highlighting the
 * given elements, and commits. It returns whether that commit ended Committed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CreasesWillBeDeletedMessageNS;

internal class CreasesWillBeDeletedMessage : ICreasesWillBeDeletedMessage
{
    private Document _doc;

    /// <summary>
    /// Shared by the definition registered in Init and every message built in StartTransaction; the
    /// two must match or the posted message has no registered definition.
    /// </summary>
    private Guid _guid = new Guid("1A6EC0E6-BEC2-4B91-BD23-CBE096F9BCA5");

    public void Init()
    {
        var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

        FailureDefinition failDef = FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_guid),
            FailureSeverity.Error, multiLangManager.GetValue(MultiLangKey.CreasesWillBeDeleted_HeadMessage));

        failDef.AddResolutionType(FailureResolutionType.DeleteElements,
            multiLangManager.GetValue(MultiLangKey.CreasesWillBeDeleted_ResolutionMessage), typeof(DeleteElements));
    }

    public bool Post(Document doc, IList<ElementId> idsToShow)
    {
        Initialise(doc);

        using (TransactionGroup tg = new TransactionGroup(_doc))
        {
            tg.Start(Entities.Common.Strings.TransactionGroup_TopoTool_Name);

            var result = StartTransaction(idsToShow);

            // Rolling back the group also undoes the committed inner transaction, so the
            // duplicated wall type never stays in the model.
            tg.RollBack();

            return result;
        }
    }

    private bool StartTransaction(IList<ElementId> idsToShow)
    {
        using (Transaction trans = new Transaction(_doc))
        {
            trans.Start("Creases will be deleted");

            // The duplicate exists only so the DeleteElements resolution has a concrete element id
            // to delete.
            var elemToDelete = CreateElemToDelete(_doc);
            var message = new FailureMessage(new FailureDefinitionId(_guid));
            message.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(_doc, elemToDelete.Id));

            // Failing elements are attached only when ids were supplied; an empty list leaves the
            // message without highlighted elements.
            if (idsToShow.Any())
            {
                message.SetFailingElements(idsToShow);
            }

            _doc.PostFailure(message);
            trans.Commit();
            // Only a Committed status counts as success; any other status after the commit makes
            // Post return false.
            var res = trans.GetStatus();
            var postingResult = res.Equals(TransactionStatus.Committed);

            return postingResult;
        }
    }

    private Element CreateElemToDelete(Document doc)
    {
        var walls = new FilteredElementCollector(doc).OfClass(typeof(WallType)).ToElements();
        // The first collected wall type is the template for the duplicate, while the name list
        // covers all wall types to avoid clashes.
        var wallType = (WallType)walls.FirstOrDefault();

        var allWallTypesNameList = walls.Select(s => s.Name).ToList();

        var newName = CreateUniqueName(Entities.Common.Strings.ScopeBoxName, allWallTypesNameList);

        return wallType.Duplicate(newName);
    }

    private string CreateUniqueName(
        string baseName,
        List<string> currentNames)
    {
        // Comparison ignores case, e.g. base "S" with existing "s" and "S1" skips both and returns
        // "S2"; if "S" through "S100" are all taken, the result is null.
        if (currentNames.All(x => !x.Equals(baseName, StringComparison.InvariantCultureIgnoreCase)))
        {
            return baseName;
        }

        return Enumerable.Range(1, 100)
            .Select(s => $"{baseName}{s}")
            .FirstOrDefault(x =>
                currentNames.All(y =>
                    !y.Equals(x, StringComparison.InvariantCultureIgnoreCase)));
    }

    private void Initialise(Document doc)
    {
        _doc = doc;
    }
}
