/*
 * Rebuilds a scatter as one undoable step. RunScatter can validate the options first. Inside a
 * transaction group it then deletes the assembly type and the elements placed by the previous run,
 * places new elements, and stores their ids on the view model so that the next run can delete them
 * in turn. Any exception rolls the group back and is shown in a dialog instead of being rethrown,
 * and RunScatter reports success as a boolean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

internal sealed class ScatterTransactionRunner
{
    private Document _document;
    private ScatterViewModel _viewModel;

    public ScatterTransactionRunner(Document document, ScatterViewModel viewModel)
    {
        _document = document;
        _viewModel = viewModel;
    }

    public bool RunScatter(ArrayOptions options, bool validateOptions, bool placeFlag)
    {
        if (validateOptions && !AreOptionsValid(options))
        {
            return false;
        }

        using (var transactionGroup = new TransactionGroup(_document))
        {
            try
            {
                // While this handler is subscribed and FailureSuppressor.Enabled is true, any
                // failure message raised in these transactions makes the handler ask for
                // ProceedWithRollBack.
                _document.Application.FailuresProcessing += FailureSuppressor.OnFailuresProcessing;
                transactionGroup.Start("<unreadable>");

                AssemblyBuilder.DeleteAssemblyType(_document, options);

                // A null view model or an empty id list becomes an empty list, which
                // DeleteElements treats as nothing to do.
                var hasRelatedElements = _viewModel?.RelatedElementsIds != null
                    && CollectionHelper.HasAny(_viewModel.RelatedElementsIds);
                var relatedElementsIds = hasRelatedElements
                    ? _viewModel.RelatedElementsIds
                    : new List<ElementId>();

                DeleteElements(relatedElementsIds);

                var placedElementsIds = AssemblyBuilder.PlaceElements(_document, options, placeFlag);
                if (_viewModel != null)
                {
                    _viewModel.RelatedElementsIds = placedElementsIds;
                }

                if (transactionGroup.HasStarted())
                {
                    // Assimilate merges the group's transactions into a single undo entry.
                    transactionGroup.Assimilate();
                }

                return true;
            }
            catch (Exception exception)
            {
                if (transactionGroup.HasStarted())
                {
                    transactionGroup.RollBack();
                }

                // The main window is disabled while the modal dialog shows, then enabled again.
                WindowEventHandler.MainWindow?.Disable();
                TaskDialog.Show(
                    Localizer.Translate("<unreadable>"),
                    exception.Message + "<unreadable>" + exception.StackTrace);
                WindowEventHandler.MainWindow?.Enable();

                return false;
            }
            finally
            {
                // Runs on success and failure alike, so the handler is not left attached after
                // this call while the document is still valid.
                if (_document?.IsValidObject == true)
                {
                    _document.Application.FailuresProcessing -= FailureSuppressor.OnFailuresProcessing;
                }
            }
        }
    }

    private bool AreOptionsValid(ArrayOptions options)
    {
        if (options == null)
        {
            return false;
        }

        var result = true;
        var transaction = new Transaction(_document);
        // A transaction is opened only when none is active, so the check works both inside and
        // outside an existing transaction.
        if (!_document.IsModifiable)
        {
            transaction.Start("<unreadable>");
        }

        // Both checks run even if the first fails, so a missing level and a missing family symbol
        // each post their own message.
        if (options.GetLevel()?.IsValidObject != true)
        {
            FailureReporter3.PostFailureMessage(_document, LineScatterIoC.Commands.Common.ProjectGuid.LevelDoesntExistErrorMessage);
            result = false;
        }

        if (options.GetFamilySymbol()?.IsValidObject != true)
        {
            FailureReporter3.PostFailureMessage(_document, LineScatterIoC.Commands.Common.ProjectGuid.ScatterElementDoesntExistErrorMessage);
            result = false;
        }

        if (transaction.HasStarted())
        {
            transaction.Commit();
        }

        return result;
    }

    private void DeleteElements(List<ElementId> elementIds)
    {
        var idsToDelete = elementIds
            .Where(x => x != null)
            .Where(IsElementValid)
            .ToList();

        if (!CollectionHelper.HasAny(idsToDelete))
        {
            return;
        }

        var transaction = new Transaction(_document);
        if (!_document.IsModifiable)
        {
            transaction.Start("<unreadable>");
        }

        try
        {
            // Deletes in one batch first; if that throws, each id is deleted on its own and single
            // failures are ignored, so one bad id does not stop the rest.
            _document.Delete(idsToDelete);
        }
        catch
        {
            foreach (var id in idsToDelete)
            {
                try
                {
                    _document.Delete(id);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        if (transaction.HasStarted())
        {
            transaction.Commit();
        }
    }

    private bool IsElementValid(ElementId elementId)
    {
        return _document.GetElement(elementId)?.IsValidObject == true;
    }
}
