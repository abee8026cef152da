/*
 * Runs as a Revit external event over the cut/fill items passed to the constructor. It first
 * computes cut, fill and net volumes for each item's new toposolid outside any transaction. It
 * then opens one transaction that writes those values into the item's three parameters, or clears
 * them when the item failed. When an item asks for it, the id of the existing surface that was
 * found is linked to the new toposolid through EnvTopoCalculationStorage. Finally it reselects the
 * elements recorded on the first item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CutFillCalculation.Calculation;
using EnvParametersForToposolid.Entities;
using EnvParametersForToposolid.Storages;

namespace EnvParametersForToposolid.Events
{
    /// <summary>
    /// Revit calls Execute when the owning ExternalEvent is raised, which puts the document edits
    /// below in a valid API context.
    /// </summary>
    public class CalculationExternalEvent : IExternalEventHandler
    {
        /// <summary>
        /// Items are changed in place, so whoever holds this list sees the computed values and
        /// error flags after Execute.
        /// </summary>
        List<CalculateItem> _listOfItemsForCalculation;
        public CalculationExternalEvent(List<CalculateItem> listOfItemsForCalculation)
        {
            _listOfItemsForCalculation = listOfItemsForCalculation;
        }

        public void Execute(UIApplication app)
        {
            Document doc = app.ActiveUIDocument.Document;
            // A null or empty list returns before any transaction or selection change, which also
            // makes the First() calls at the end safe.
            if (_listOfItemsForCalculation == null)
            {
                return;
            }
            if (!_listOfItemsForCalculation.Any())
            {
                return;
            }
            // First pass only computes values; a failure on one item is counted in the statistics
            // and marks that item as an error.
            foreach (CalculateItem itemForCalculation in _listOfItemsForCalculation)
            {
                try
                {
                    CutFillProcessing resultCalculation =
                        new CutFillProcessing(itemForCalculation.NewTopo as Toposolid);
                    if (resultCalculation.ResultCalculation)
                    {
                        itemForCalculation.CutValue = resultCalculation.CutValue;
                        itemForCalculation.NetValue = resultCalculation.NetCuttFill;
                        itemForCalculation.FillValue = resultCalculation.FillValue;
                        itemForCalculation.ExistingTopo = resultCalculation.ExistingTopoElement;
                        // The second pass writes values only when IsError is false.
                        itemForCalculation.IsError = false;
                        worked_CutFillTopoParametersCalculation.CutFillTopoParametersCalculation.SendStatistics(app);
                    }
                    else
                    {
                        itemForCalculation.IsError = true;
                        didntwork_CutFillTopoParametersCalculation.CutFillTopoParametersCalculation.SendStatistics(app);
                    }

                }
                catch (Exception)
                {
                    itemForCalculation.IsError = true;
                    didntwork_CutFillTopoParametersCalculation.CutFillTopoParametersCalculation.SendStatistics(app);
                }
            }
            // Parameter changes need an open transaction, and one transaction makes the whole
            // batch a single undo step.
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("TEST_withCalculation");
                foreach (CalculateItem itemForCalculation in _listOfItemsForCalculation)
                {
                    // An item missing any one of its three parameters is skipped entirely: nothing
                    // is written or cleared, and no regeneration runs for it.
                    if (itemForCalculation.NetParameter != null 
                        && itemForCalculation.FillParameter != null
                        && itemForCalculation.CutParameter != null)
                    {
                        if (!itemForCalculation.IsError)
                        {
                            itemForCalculation.FillParameter.Set(itemForCalculation.FillValue);
                            bool needToSaveValueToStorage = itemForCalculation.NeedToSaveToStorage;
                            itemForCalculation.CutParameter.Set(itemForCalculation.CutValue);
                            itemForCalculation.NetParameter.Set(itemForCalculation.NetValue);
                            if (needToSaveValueToStorage)
                            {
                                // The storage link is written only when the calculation reported
                                // an existing surface for this item.
                                if (itemForCalculation.ExistingTopo != null)
                                {
                                    //Запись данных о слепке поверхности в хранилище топоповерхности в элемент с параметрами 
                                    EnvTopoCalculationStorage.StorageLinkedExistingTopoId
                                        (
                                            doc, 
                                            itemForCalculation.NewTopo.Id, 
                                            itemForCalculation.ExistingTopo.UniqueId,
                                            true
                                        );
                                }
                            }
                        }
                        else
                        {
                            // Each parameter is cleared only if it holds a value, so a failed item
                            // ends with all three empty rather than keeping stale numbers.
                            if (itemForCalculation.NetParameter.HasValue)
                            {
                                itemForCalculation.NetParameter.ClearValue();
                            }
                            if (itemForCalculation.FillParameter.HasValue)
                            {
                                itemForCalculation.FillParameter.ClearValue();
                            }
                            if (itemForCalculation.CutParameter.HasValue)
                            {
                                itemForCalculation.CutParameter.ClearValue();
                            }

                        }
                        doc.Regenerate();
                    }
                }
                transaction.Commit();
            }
            UIDocument uidoc = app.ActiveUIDocument;
            // The selection to restore comes only from the first item. It is reapplied only if at
            // least one id is valid, and then the whole collection is passed, invalid ids
            // included.
            if (_listOfItemsForCalculation.First().SelectedElements.Any())
            {
                if (_listOfItemsForCalculation.First().SelectedElements.Where(x => x.Value != ElementId.InvalidElementId.Value).Any())
                {
                    uidoc.Selection.SetElementIds(_listOfItemsForCalculation.First().SelectedElements);
                }
            }
        }

        /// <summary>
        /// Revit uses this name to identify the handler.
        /// </summary>
        public string GetName()
        {
            return "CalculationExternalCommand";
        }
    }
}
