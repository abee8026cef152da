/*
 * Revit command that takes walls from the current selection, or from an interactive pick when the
 * selection holds no walls, shows the options window, and then changes railings along those walls
 * inside one transaction. Execute fills the shared uiapp, uidoc and doc fields, and every other
 * method reads them. The second MainCommand overload fills the same fields from a given document
 * and skips both the dialog and the transaction. Between steps, walls and railings are passed as
 * UniqueId strings and turned back into ElementIds through doc.GetElement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PasteRailing.Common.FailureProcesors;
using PasteRailing.Common.RevitFilters;
using PasteRailing.InterfaceWindow;
using PasteRailing.MainLogic;
using PasteRailing.Messages;
using PasteRailing.Storages;
using Application = Autodesk.Revit.UI.UIApplication;
using Document = Autodesk.Revit.DB.Document;

namespace PasteRailing.Command;

[Transaction(TransactionMode.Manual)]
public class TestCommand : IExternalCommand
{
    private Application uiapp;
    private UIDocument uidoc;
    private Document doc;

    public Result Execute
        (ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        try
        {
            uiapp = commandData.Application;
            uidoc = uiapp.ActiveUIDocument;
            doc = uidoc.Document;
            // Family documents end the command before translations load or any window opens.
            if (doc.IsFamilyDocument) return Result.Cancelled;
            TranslationLoader.LoadTranslator();
            MainCommand();
        }
        catch (Exception e)
        {
            // Any exception thrown further down becomes Revit's message text, and the command
            // reports failure.
            message = e.Message;
            return Result.Failed;
        }

        return Result.Succeeded;
    }

    public void MainCommand()
    {
        // An empty selection followed by a cancelled pick gives an empty list, so the command ends
        // as succeeded without showing the window.
        List<ElementId> wallIds = GetWallIdCache().ToList();
        if (!wallIds.Any()) return;

        WallRailingOptions options = InterfaceWindowClass.Show(uiapp);
        // A null result means the window was closed without confirming.
        if (options == null) return;

        using Transaction trans = new Transaction(doc);
        // The preprocessor must be attached before Start so that it handles this transaction's
        // failures.
        ErrorSwallower.Set(trans);
        trans.Start(TranslationLoader.Translate(nameof(TestCommand)));

        IList<string> junctions = GetSelectedJunctions(wallIds);
        ChangeRailing(junctions, options);

        trans.Commit();
    }

    /// <summary>
    /// Entry point for callers that already hold a document and wall ids. It opens no transaction,
    /// so the document must already be in one for the edits to be allowed.
    /// </summary>
    public void MainCommand(Document doc, List<ElementId> wallIds, WallRailingOptions options)
    {
        this.doc = doc;
        uidoc = new UIDocument(doc);
        uiapp = uidoc.Application;

        IList<string> junctions = wallIds.Select(doc.GetElement).Select(x => x.UniqueId).ToList();
        ChangeRailing(junctions, options);
    }

    private IList<string> GetSelectedJunctions(List<ElementId> WallIds)
    {
        IList<string> res = WallIds.Select(doc.GetElement).Select(x => x.UniqueId).ToList();

        return res;
    }

    /// <summary>
    /// Deleting, when asked for, always runs first; after it exactly one of joining or rewriting
    /// runs.
    /// </summary>
    private void ChangeRailing(IList<string> selectedJunctions, WallRailingOptions option)
    {
        if (option.DeleteExisting) DeleteExisting(selectedJunctions);

        if (option.JoinRailing) JoinRailings(selectedJunctions, option);
        else RewriteRailings(selectedJunctions, option);
    }

    /// <summary>
    /// Removes the railings attached to the given walls but keeps railings on other walls. Example:
    /// railing R covers walls A, B and C, and only A is given; B and C are unrelated, so a new
    /// railing is pasted on B and C with R's stored options, and then R is deleted.
    /// </summary>
    private void DeleteExisting(IList<string> walls)
    {
        IList<string> railings = RailingJournalV2.GetRailingsConnectedToWalls(doc, walls);
        List<string> processedRailings = new();
        List<ElementId> warningOverlay = new();

        foreach (string railing in railings)
        {
            List<string> unrelatedWalls = RailingJournalV2.GetWallsConnectedToRailings(doc, new List<string> { railing })
                .Except(walls).ToList();

            // The railing is recorded before the check, so railings lying wholly on the given
            // walls are deleted too.
            processedRailings.Add(railing);
            if (!unrelatedWalls.Any()) continue;

            WallRailingOptions options = RailingJournalV2.CollectAllOptions(doc, new List<string> { railing })
                .FirstOrDefault();
            List<ElementId> unrelatedIds = unrelatedWalls.Select(NameToId).ToList();

            PasteWallRailing rePaste = new(unrelatedIds, options);
            warningOverlay.AddRange(rePaste.warning_overlay_railings);
        }

        // Journal entries are removed for every processed railing. Only names that still resolve
        // to a valid element are then deleted from the document.
        RailingJournalV2.Delete(doc, processedRailings);

        processedRailings = processedRailings.Where(ValidName).ToList();
        if (processedRailings.Any())
        {
            List<ElementId> junctionsToDelete = processedRailings.Select(doc.GetElement).Select(x => x.Id).ToList();
            doc.Delete(junctionsToDelete);
        }

        // Overlap warnings from all re-pastes are posted together, once.
        if (warningOverlay.Any()) OverlayRailingsMessage.Post(doc, warningOverlay);
    }

    /// <summary>
    /// Merges the new railing with neighbouring railings that share its options. Example: selected
    /// wall W2 is joined at one end to W1, which carries railing R with equal options; one railing
    /// is pasted over W1 and W2, and R is removed. If R's options differ, R stays.
    /// </summary>
    private void JoinRailings(IList<string> selected, WallRailingOptions options)
    {
        IList<string> uniqueSelected = GetPseudoSelected(selected);

        IList<string> junctions = RailingJournalV2.GetRailingsConnectedToWalls(doc, uniqueSelected);

        List<string> toCombine = junctions.Where(
            x =>
            {
                WallRailingOptions currentOptions = RailingJournalV2.CollectAllOptions(doc, new List<string> { x }).First();
                return options.Equal(currentOptions);
            }).ToList();

        IEnumerable<string> allWalls = RailingJournalV2.GetWallsConnectedToRailings(doc, toCombine)
            .Concat(selected).Distinct();
        List<ElementId> allWallsIds = allWalls.Select(NameToId).ToList();
        PasteWallRailing newPasteRailings = new(allWallsIds, options);

        // Ids are resolved while the journal still lists the railings, and stale names are
        // filtered out first.
        List<ElementId> toDelete = toCombine.Where(ValidName).Select(NameToId).ToList();
        RailingJournalV2.Delete(doc, toCombine);
        if (toDelete.Any()) doc.Delete(toDelete);

        if (newPasteRailings.warning_overlay_railings.Any())
            OverlayRailingsMessage.Post(doc, newPasteRailings.warning_overlay_railings);
    }

    /// <summary>
    /// Although the parameter is named for railings, it receives wall UniqueIds. For each element
    /// with a location curve, it collects the elements joined at end 0 and end 1 and drops
    /// duplicates. A selected wall appears in the result only if it is joined to another one.
    /// </summary>
    private IList<string> GetPseudoSelected(IList<string> selectedRailings)
    {
        return selectedRailings
            .Select(doc.GetElement).Select(x => x.Location as LocationCurve)
            .Where(x => x != null).SelectMany(
                x => Enumerable.Range(0, 2).SelectMany(end => x.get_ElementsAtJoin(end).Cast<Element>()))
            .Select(x => x.UniqueId).Distinct().ToList();
    }
    
    /// <summary>
    /// Pastes one railing along all the given walls, without looking for existing railings to
    /// merge.
    /// </summary>
    private void RewriteRailings(IList<string> wallsId, WallRailingOptions options)
    {
        List<ElementId> wallElementIds = wallsId.Select(ReturnWallElementIdByStringId).ToList();

        PasteWallRailing pasteWallRailing = new(wallElementIds, options);

        if (pasteWallRailing.warning_overlay_railings.Any())
            OverlayRailingsMessage.Post(doc, pasteWallRailing.warning_overlay_railings);
    }

    /// <summary>
    /// get revit elements: first from selection, if selection is empty then calls manual selection
    /// </summary>
    private IEnumerable<ElementId> GetWallIdCache()
    {
        List<ElementId> ids = GetSelectedWalls().ToList();
        if (ids.Any()) return ids;

        return PickWalls();
    }

    private IEnumerable<ElementId> GetSelectedWalls()
    {
        // Non-wall elements in the selection are dropped. A selection holding only such elements
        // therefore leads to picking.
        return uidoc.Selection.GetElementIds().Select(doc.GetElement).Where(x => x is Wall).Select(x => x.Id);
    }

    private IEnumerable<ElementId> PickWalls()
    {
        IList<Reference> reference = new List<Reference>();

        // Cancelling the pick throws. Every exception is swallowed here, and the empty list is
        // returned.
        try
        {
            reference = uidoc.Selection.PickObjects(ObjectType.Element, Filters.WallFilter,
                TranslationLoader.Translate("Select walls"));
        }
        catch (Exception)
        {
        }

        return reference.Select(x => x.ElementId);
    }


    private ElementId NameToId(string id)
    {
        return doc.GetElement(id).Id;
    }

    private bool ValidName(string name)
    {
        // An id that no longer resolves to an element, or resolves to an invalid object, yields
        // false.
        return doc.GetElement(name)?.IsValidObject ?? false;
    }

    private ElementId ReturnWallElementIdByStringId(string id)
    {
        return doc.GetElement(id).Id;
    }
}
