/*
 * Runs one scatter pass inside a transaction group. It validates the settings when asked, deletes
 * the elements placed by the previous pass, places new families and records their ids. It then
 * deletes the base element and assimilates the group into one undo step. A failure handler is
 * attached to FailuresProcessing for the run and detached in finally. Helpers open their own
 * transaction only when the document is not already modifiable. Any exception rolls back the group
 * and is shown in a dialog, with the window disabled around it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DisperseElementsNew.Common;
using HelpRevitDialog = Autodesk.Revit.UI.TaskDialog;

internal sealed class ScatterTransactionRunner
{
    private Document _doc;
    private ScatterViewModel _viewModel;
    public ScatterTransactionRunner(Document doc, ScatterViewModel viewModel)
    {
        _doc = doc;
        _viewModel = viewModel;
    }
    public bool Execute(DisperseSettings settings, bool validate)
    {
        bool result;

        // A failed validation returns before anything in the document is touched.
        if (validate && ValidateFields(settings) is false)
        {
            return false;
        }

        using (var trans = new TransactionGroup(_doc))
        {
            try
            {
                _doc.Application.FailuresProcessing += FailureSuppressor.OnFailuresProcessing;
                trans.Start(ProjectGuid.StartStandardRectangleTransaction);

                PlacementTools.DeleteAssemblyType(_doc, settings);

                // A null or empty list becomes an empty one, so DeleteReferences returns at once.
                var relatedElementsIds = _viewModel?.RelatedElementsIds != null && CollectionUtils.IsValuable(_viewModel.RelatedElementsIds)
                    ? _viewModel.RelatedElementsIds
                    : new List<ElementId>();
                DeleteReferences(relatedElementsIds);

                // When the target element is missing or deleted, the placement family becomes the
                // target and custom spacing is turned off.
                if (settings.GetTargetElement()?.IsValidObject != true)
                {
                    settings.SetUseCustomSpacing(false);
                    settings.SetTargetElement(settings.GetPlacementFamily());
                }

                var placedElementsIds = PlacementTools.PlaceFamilies(_doc, settings);
                if (_viewModel != null)
                {
                    // Stored so the next run deletes these elements before placing again.
                    _viewModel.RelatedElementsIds = placedElementsIds;
                }

                if (settings.GetBaseElement()?.IsValidObject == true)
                {
                    // Inside the group no transaction is open, so one is started here; a failed
                    // delete is ignored and the placement still stands.
                    var transaction = new Transaction(_doc);
                    if (_doc.IsModifiable is false)
                    {
                        transaction.Start(ProjectGuid.DeleteBaseElementTransaction);
                    }
                    try
                    {
                        _doc.Delete(settings.GetBaseElement().Id);
                    }
                    catch (Exception)
                    { }
                    if (transaction.HasStarted())
                    {
                        transaction.Commit();
                    }
                }

                if (trans.HasStarted())
                {
                    // Assimilate merges the inner transactions into a single undo entry.
                    trans.Assimilate();
                }
                result = true;
            }
            catch (Exception e)
            {
                if (trans.HasStarted())
                {
                    trans.RollBack();
                }
                ScatterEventHandler.MainWindow?.Disable();
                HelpRevitDialog.Show(
                    LocalizationHelper.Translate(ProjectGuid.ExceptionTaskName), e.Message + ProjectGuid.StackTrace + e.StackTrace);
                ScatterEventHandler.MainWindow?.Enable();
                result = false;
            }
            finally
            {
                // Unsubscribing goes through the document's application, so it is skipped once the
                // document is no longer valid.
                if (_doc?.IsValidObject == true)
                {
                    _doc.Application.FailuresProcessing -= FailureSuppressor.OnFailuresProcessing;
                }
            }
        }

        return result;
    }

    private bool ValidateFields(DisperseSettings settings)
    {
        // Without a valid base element validation fails without posting any message.
        if (settings?.GetBaseElement()?.IsValidObject != true)
        {
            return false;
        }

        var isValid = true;
        var transaction = new Transaction(_doc);
        if (_doc.IsModifiable is false)
        {
            transaction.Start(ProjectGuid.ValidateFieldsTransaction);
        }
        // A reference level is required only when host association is off, and a single target
        // only when a family mix is not used.
        if (!settings.GetKeepHostAssociation()
            && settings.GetReferenceLevel()?.IsValidObject != true)
        {
            FailurePoster.PostFailureMessage(_doc, ProjectGuid.LevelDoesntExistErrorMessage);
            isValid = false;
        }
        if (settings.IsMultipleFamilies is false
            && settings.GetTargetElement()?.IsValidObject != true)
        {
            FailurePoster.PostFailureMessage(_doc,
                ProjectGuid.ScatterElementDoesntExistErrorMessage);
            isValid = false;
        }
        if (transaction.HasStarted())
        {
            transaction.Commit();
        }
        return isValid;
    }

    private void DeleteReferences(List<ElementId> relatedElementsIds)
    {
        // Null ids and ids whose element no longer exists are dropped first.
        var betterList = relatedElementsIds.Where(x => x is not null)
            .Where(IsValidObjectFunc)
            .ToList();
        if (!CollectionUtils.IsValuable(betterList))
        {
            return;
        }

        var transaction = new Transaction(_doc);
        if (_doc.IsModifiable is false)
        {
            transaction.Start(ProjectGuid.RelatedElementsIdsDeletingStartMethod);
        }
        try
        {
            _doc.Delete(betterList);
        }
        catch
        {
            // If the bulk delete throws, each id is deleted on its own, so one undeletable element
            // does not keep the rest.
            foreach (var t in betterList)
            {
                try
                {
                    _doc.Delete(t);
                }
                catch (Exception)
                { }
            }
        }
        finally
        {
            if (transaction.HasStarted())
            {
                transaction.Commit();
            }
        }
    }
    private bool IsValidObjectFunc(ElementId elemID)
    {
        return _doc.GetElement(elemID)?.IsValidObject == true;
    }
}
