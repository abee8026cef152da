/*
 * Rewrites the spacing parameter on planting-area types from planting-mix data stored in the
 * document. Execute collects unpinned, non-temporary host objects whose type carries the spacing
 * calculation parameter, then reads a JSON list of groups from document storage. For each area it
 * finds the group whose FloorId equals the UniqueId of the area's type. It formats the NoOverlap
 * values of that group's types and writes them to the type. All writes happen in one transaction
 * inside a group that is assimilated into a single undo step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities;

namespace PlantingFamilyManager.Handlers
{
    public class ParameterUpdaterExternalEvent : IExternalEventHandler
    {
        public ParameterUpdaterExternalEvent() { }

        public void Execute(UIApplication app)
        {
            Document doc = app.ActiveUIDocument.Document;
            Guid spacCalcGUID = SoftscapeParametersBL.GetSpacingParameterGUID();

            // Filter Elements with this parameter
            var plantingAreas = new FilteredElementCollector(doc)
                .OfClass(typeof(HostObject))
                .Where(e => e is HostObject)
                .Where(e => !e.IsTemporary())
                .Where(e => !e.Pinned)
                .Where(e => SoftscapeParametersBL.HasSpacingCalcParameter(doc.GetElement(e.GetTypeId()) as HostObjAttributes))
                .ToList();
            
            using (TransactionGroup transGroup = new TransactionGroup(doc))
            {
                transGroup.Start(LocalizationHelper.Localize("RebuildByParameter"));

                if (plantingAreas != null)
                {
                    // With no matching areas, nothing is read and the empty group is simply
                    // assimilated.
                    bool hasPlantingArea = plantingAreas.AnyItem();
                    if (hasPlantingArea)
                    {
                        // Get JSON stored in the document
                        string plantingMixJson = DocumentStorageHelper.ReadString(doc, PlantingAreaSchedule.PublicClasses.ClassificatorStrings.ADPRJContainerParameter);
                        // With no stored JSON the handler returns at once. The using block
                        // disposes the still-open group, and no change has been made yet.
                        if (String.IsNullOrEmpty(plantingMixJson))
                        {
                            return;
                        }

                        List<JsonGroup> jsonGroups = null;

                        try
                        {
                            // Malformed JSON is swallowed and leaves jsonGroups null, which
                            // returns below just like missing data.
                            jsonGroups = JsonConvert.DeserializeObject<List<JsonGroup>>(plantingMixJson);
                        }

                        catch (Exception)
                        {
                        }

                        if (jsonGroups == null)
                        {
                            return;
                        }

                        using (Transaction trans = new Transaction(doc))
                        {
                            trans.Start("Spacing-Rebuild");
                        
                            // Each instance is handled on its own, so when two areas share a type,
                            // the same values are written to that type twice. Pinned areas were
                            // filtered out, so a type used only by pinned areas keeps its old
                            // value.
                            foreach (var plantingArea in plantingAreas)
                            {
                                // Get group via area type name
                                JsonGroup jGroup = jsonGroups.FirstOrDefault(e => e.FloorId == doc.GetElement(plantingArea.GetTypeId())?.UniqueId);
                                if (jGroup != null)
                                {
                                    List<string> spacings = PlantingMixBL.FormatValues(doc, jGroup.Types.Select(e => e.NoOverlap).ToList());
                                    bool hasItems = spacings.AnyItem();
                                    if (hasItems)
                                    {
                                        // Set new values to spacing parameter
                                        SoftscapeParametersBL.SetSpacingParameterValue(doc, plantingArea.GetTypeId(), spacings);
                                    }
                                }
                            }
                            trans.Commit();
                        }
                    }
                }

                transGroup.Assimilate();
            }
        }
        
        public string GetName()
        {
            return "RebuildByParameter";
        }
    }
}
