/*
 * External-event handler that writes planting spacing values onto host types. It collects
 * HostObjAttributes elements that lack a parameter named by the localized category string, and
 * reads the JSON group list kept in the project's extensible storage. For each element whose name
 * equals a group name, it turns that group's type spacings into strings through PlantingMixBL and
 * stores them with SoftscapeParametersBL. All writes happen in one transaction inside a group that
 * is assimilated into a single undo step.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using PlantingFamilyManager.MultiLanguage;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.Handlers
{
    public class ParameterUpdaterExternalEvent : IExternalEventHandler
    {
        public ParameterUpdaterExternalEvent()
        {
        }

        public void Execute(UIApplication app)
        {
            Document doc = app.ActiveUIDocument.Document;
            var spacinGuid = SoftscapeParametersBL.GetSpacingParameterGUID();
            List<Element> elements = new FilteredElementCollector(doc)
                                            .OfClass(typeof(HostObjAttributes))
                                            .Where(e => !(e is RoofBase))
                                            .Where(e => !(e is WallSweep))
                                            .Where(e => !(e is Rebar))
                                            .Where(e => e.LookupParameter(Localizer.GetName(UiStringType.ParamCategory)) is null)
                                            .ToList();
            using (TransactionGroup tg = new TransactionGroup(doc))
            {
                tg.Start(Localizer.GetName(UiStringType.MassJobTransaction));
                if (elements != null)
                {
                    if (elements.Any())
                    {
                        string jsonString = ProjectStore.GetJsonFromExtStorageById(doc, ProjectStore.StructuredExtensibleStorageGuidString);
                        // With no stored JSON the method returns early; the group is disposed
                        // without Assimilate, and nothing has been changed yet.
                        if (string.IsNullOrEmpty(jsonString)) { return; }
                        List<JsonGroup> jsonGroups = null;
                        try
                        {
                            // A parse error is swallowed and leaves jsonGroups null, which the
                            // next check turns into the same early return.
                            jsonGroups = JsonConvert.DeserializeObject<List<JsonGroup>>(jsonString);
                        }
                        catch (Exception)
                        {
                        }
                        if (jsonGroups is null) { return; }
                        using (var trans = new Transaction(doc))
                        {
                            trans.Start(UiStringType.MassJobTransaction);
                            foreach (var element in elements)
                            {
                                // Only the first group with a matching name is used; elements with
                                // no matching group are skipped.
                                var typeName = jsonGroups.FirstOrDefault(g => g.Name == element.Name);
                                if (typeName != null)
                                {
                                    List<string> typeSpaceinfos = PlantingMixBL.GetElementPlantingSpacings(doc, typeName.Types.Select(t => t.Spacing).ToList());
                                    // An empty spacing list leaves the element's parameter
                                    // unchanged.
                                    if (typeSpaceinfos.Any())
                                    {
                                        SoftscapeParametersBL.SetSpacingParameterValue(doc, element.Id, typeSpaceinfos);
                                    }
                                }
                            }
                            trans.Commit();
                        }
                    }
                }
                tg.Assimilate();
            }
        }
        public string GetName()
        {
            return UiStringType.EventHandlerName;
        }
    }
}
