/*
 * Runs a cut/fill calculation for each queued toposolid item and writes the results into that
 * item's Revit parameters. A first pass fills each item with cut, fill and net values and the
 * matched existing topo, or marks it as failed with an error key. A second pass either writes
 * those values or clears them and sets a localized error message, regenerating the document after
 * each item it writes. Finally the active selection is set from the first item's SelectedElements.
 * Setting parameters in the Revit API needs an open transaction, so the caller must provide one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CutFillCalculation.Calculation;
using EnvParametersForToposolid.MultiLang;
using EnvParametersForToposolid.Storages;

namespace EnvParametersForToposolid.Entities
{
    public class CalculationClass
    {
        /// <summary>
        /// Items are changed in place, so the caller's list sees the results.
        /// </summary>
        private List<CalculateItem> _listOfItemsForCalculation;

        public CalculationClass(List<CalculateItem> listOfItemsForCalculation)
        {
            _listOfItemsForCalculation = listOfItemsForCalculation;
        }

        public void Calculate(UIApplication uiapp)
        {
            // A null or empty list returns before anything happens; this also keeps the later
            // First() call from throwing.
            if (_listOfItemsForCalculation == null) return;

            if (!_listOfItemsForCalculation.Any()) return;

            var doc = uiapp.ActiveUIDocument.Document;
            foreach (var item in _listOfItemsForCalculation)
            {
                try
                {
                    // A NewTopo that is not a Toposolid is passed in as null; whatever the
                    // processor then does, any exception ends in the catch below.
                    CutFillProcessing calculation = new CutFillProcessing(item.NewTopo as Toposolid);
                    if (calculation.ResultCalculation)
                    {
                        worked_CutFillTopoParametersCalculation.CutFillTopoParametersCalculation.SendStatistics(uiapp);
                        item.CutValue = calculation.CutValue;
                        item.ErrorDescription = String.Empty;
                        item.IsError = false;
                        item.FillValue = calculation.FillValue;
                        item.NetValue = calculation.NetCuttFill;
                        item.ExistingTopo = calculation.ExistingTopoElement;

                    }
                    else
                    {
                        // An empty error text from the processor becomes the generic key, so a
                        // failed item from this pass always carries a non-empty key.
                        item.ErrorDescription = calculation.ErrorDescription != String.Empty 
                            ? calculation.ErrorDescription
                            : "ErrorCalculationMassEmpty";
                        item.IsError = true;
                        didntwork_CutFillTopoParametersCalculation.CutFillTopoParametersCalculation.SendStatistics(uiapp);
                    }
                }
                catch (Exception)
                {
                    // Exception details are dropped, and the item is reported with the same
                    // generic key as an empty result.
                    item.ErrorDescription = "ErrorCalculationMassEmpty";
                    item.IsError = true;
                    didntwork_CutFillTopoParametersCalculation.CutFillTopoParametersCalculation.SendStatistics(uiapp);
                }
            }

            foreach (var item in _listOfItemsForCalculation)
            {
                // Items without all four parameters are skipped: their values were computed but
                // are never written, and they get no regenerate.
                if (item.NetParameter == null || item.FillParameter == null || item.CutParameter == null ||
                    item.ErrorMessageParameter == null)
                {
                    continue;
                }
                else
                {
                    if (!item.IsError)
                    {
                        item.FillParameter.Set(item.FillValue);
                        item.CutParameter.Set(item.CutValue);
                        item.NetParameter.Set(item.NetValue);
                        item.ErrorMessageParameter.ClearValue();
                        // The link to the existing topo is stored only for a successful item that
                        // asks for it and for which an existing topo was found.
                        if (item.NeedToSaveToStorage)
                        {
                            if (item.ExistingTopo != null)
                            {
                                EnvTopoCalculationStorage.StorageLinkedExistingTopoId(doc, item.NewTopo.Id,item.ExistingTopo.UniqueId, true);
                            }
                        }
                    }
                    else
                    {
                        if(item.NetParameter.HasValue)
                            item.NetParameter.ClearValue();
                        if(item.FillParameter.HasValue)
                            item.FillParameter.ClearValue();
                        if(item.CutParameter.HasValue)
                            item.CutParameter.ClearValue();

                        // Each known key maps to a localized message, and the AreaMass key reuses
                        // the MassEmpty text. An unknown key leaves the message parameter as it
                        // was.
                        switch (item.ErrorDescription)
                        {
                            case "":
                                item.ErrorMessageParameter.ClearValue();
                                break;
                            case "ErrorCalculationMassEmpty":
                            case "ErrorCalculationMassAreaMass":
                                item.ErrorMessageParameter.Set(MultiLangController.GetStringValueByVariableName("ErrorCalculationMassEmpty"));
                                break;
                            case "ErrorCalculationSplitMassLine":
                                item.ErrorMessageParameter.Set(MultiLangController.GetStringValueByVariableName("ErrorCalculationSplitMassLine"));
                                break;
                            case "ErrorCalculationMassArea":
                                item.ErrorMessageParameter.Set(MultiLangController.GetStringValueByVariableName("ErrorCalculationMassArea"));
                                break;
                        }
                    }

                    doc.Regenerate();
                }
            }

            UIDocument uiDocument = uiapp.ActiveUIDocument;
            // Only the first item's selection is used. It is applied only if at least one id is
            // valid, so a list holding just InvalidElementId leaves the selection unchanged.
            if (_listOfItemsForCalculation.First().SelectedElements.Any()
            && _listOfItemsForCalculation.First().SelectedElements.Where(x=>x.Value != ElementId.InvalidElementId.Value).Any())
            {
                uiDocument.Selection.SetElementIds(_listOfItemsForCalculation.First().SelectedElements);
            }
        }
    }
}
