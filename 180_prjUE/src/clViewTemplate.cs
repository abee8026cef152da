/*
 * Creates or reuses a view template named "Environment_Wall_Layout" and applies it to the
 * document's active view. The constructor drives the whole sequence: CreateOrUseViewTemplate
 * either refreshes an existing template with that name or derives a new one from the given
 * elevation view, and a non-null id is then assigned to the active view with scale 100. Each
 * change runs in its own transaction, and exceptions raised inside the constructor are caught and
 * cleared rather than passed to the caller.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using prjUE;
using Autodesk.Revit.UI.Events;
using System.Diagnostics;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;

namespace prjUE
{
    public class clViewTemplate
    {
        Autodesk.Revit.DB.Document doc;
        /// <summary>
        /// Source for a new template; it is not read when a template with the requested name
        /// already exists.
        /// </summary>
        ViewSection elevationView;

        /*Class constructor 
         clViewTemplate(Autodesk.Revit.UI.UIDocument ui_document, ViewSection elevationView1)
        */
        public clViewTemplate(Autodesk.Revit.UI.UIDocument ui_document, ViewSection elevationView1)
        {
            try
            {
                doc = ui_document.Document;
                ui_document.ActiveView = ui_document.ActiveView;
                elevationView = elevationView1;
                // A null id means no template could be created, and the active view is then left
                // unchanged.
                ElementId ViewTemplateId = CreateOrUseViewTemplate("Environment_Wall_Layout");
                if (!Information.IsNothing((object)ViewTemplateId))
                    ApplyViewTemplateToActiveView(ViewTemplateId);
            }
            catch (Exception ex)
            {
                // The error is recorded and cleared at once, so the object is still built even if
                // lookup, creation or application failed.
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Create ViewTemplate
        /// </summary>
        /// <param name="ViewTemplateName"></param>
        /// <returns></returns>
        public ElementId CreateOrUseViewTemplate(string ViewTemplateName)
        {
            // Collect existing template
            var collectorViewTemplate = from v in new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>() where v.IsTemplate == true && v.Name == ViewTemplateName select v;
            // Only views flagged as templates whose name matches exactly are considered;
            // FirstOrDefault gives null when none exists, which selects the create branch.
            var ViewTemplate = collectorViewTemplate.Select(v => v).FirstOrDefault();
            ElementId ViewTemplateId;
            if (Information.IsNothing((object)ViewTemplate))
            {
                // This transaction must end in RollBack or Commit on every path below, including
                // the early null return and the catch block.
                Transaction tr = new Transaction(doc, "Create ViewTemplate ");
                tr.Start();
                ViewTemplate = elevationView.CreateViewTemplate();
                // CreateViewTemplate can yield null; the transaction is rolled back so nothing
                // half-made is kept, and null is returned.
                if (Information.IsNothing((object)ViewTemplate))
                {
                    tr.RollBack();
                    ViewTemplateId = null;
                    return ViewTemplateId;
                }

                /* Template consrtuct*/
                try
                {
                    View VT = ViewTemplate;
                    // Giving the new template the requested name is what lets later calls find and
                    // reuse it instead of creating another.
                    VT.Name = ViewTemplateName;

                    //Set autoseted categoiries
                    List<string> CategoriesIds = new List<string>() { "-2000270",
"-2008155",
"-2000095",
"-2009639",
"-2005009",
"-2006131",
"-2005111",
"-2008082",
"-2009653",
"-2005002",
"-2000549",
"-2009642",
"-2005006",
"-2008056",
"-2008080",
"-2000450",
"-2000944",
"-2008194",
"-2008043",
"-2008151",
"-2005028",
"-2005015",
"-2009056",
"-2006045",
"-2008084",
"-2008163",
"-2009057",
"-2000548",
"-2005008",
"-2000268",
"-2008003",
"-2001352",
"-2000987",
"-2009020",
"-2006132",
"-2000460",
"-2005255",
"-2006060",
"-2006133",
"-2008204",
"-2005022",
"-2009641",
"-2001269",
"-2005012",
"-2009657",
"-2000573",
"-2003410",
"-2008152",
"-2009063",
"-2009636",
"-2008015",
"-2008115",
"-2008131",
"-2000970",
"-2000193",
"-2005014",
"-2008061",
"-2005007",
"-2000538",
"-2000051",
"-2009064",
"-2001355",
"-2005001",
"-2003101",
"-2005011",
"-2008127",
"-2005204",
"-2008037",
"-2000304",
"-2008153",
"-2009055",
"-2009015",
"-2000267",
"-2005210",
"-2000942",
"-2005030",
"-2009656",
"-2000191",
"-2000986",
"-2008014",
"-2006090",
"-2005110",
"-2000201",
"-2008150",
"-2000400",
"-2008059",
"-2008088",
"-2005026",
"-2008100",
"-2000303",
"-2005251",
"-2000302",
"-2009010",
"-2000941",
"-2008213",
"-2009633",
"-2006134",
"-2000223",
"-2008154",
"-2008004",
"-2010001",
"-2009655",
"-2009643",
"-2009021",
"-2000940",
"-2009013",
"-2008078",
"-2005252",
"-2008125",
"-2000150",
"-2006135",
"-2005020",
"-2000983",
"-2000198",
"-2006130",
"-2006137",
"-2000190",
"-2009651",
"-2006100",
"-2008129",
"-2005018",
"-2009649",
"-2000900",
"-2006040",
"-2000985",
"-2000480",
"-2005023",
"-2005200",
"-2006080",
"-2008149",
"-2008017",
"-2000265",
"-2005029",
"-2000485",
"-2009025",
"-2008058",
"-2008086",
"-2005021",
"-2000537",
"-2000570",
"-2005004",
"-2008076",
"-2005025",
"-2006136",
"-2006138",
"-2005254",
"-2009028",
"-2003405",
"-2000956",
"-2001267",
"-2009011",
"-2000539",
"-2009005",
"-2000350",
"-2000700",
"-2000710",
"-2005100",
"-2005253",
"-2009654",
"-2008048",
"-2000501",
"-2009652",
"-2009040",
"-2000194",
"-2009061",
"-2006020",
"-2007004",
"-2009630",
"-2000173",
"-2000240",
"-2006110",
"-2000133",
"-2005019",
"-2008057",
"-2005016",
"-2008047",
"-2009059",
"-2000955",
"-2000264",
"-2000510",
"-2000280",
"-2009058",
"-2005010",
"-2008060",
"-2008005",
"-2000938",
"-2008209",
"-2000266",
"-2000279",
"-2003100",
"-2008133",
"-2005250",
"-2009022",
"-2005027",
"-2000515",
"-2005017",
"-2005130",
"-2009650",
"-2005003",
"-2005013",
"-2008101",
"-2000982",
"-2009640",
"-2000300",
"-2002000",
"-2000263",
"-2005301",
"-2000550",
"-2000260"};
                    // Categories whose id string is in the list are shown and every other category
                    // is hidden, but only where the template allows visibility control; a listed
                    // category without that control falls into the else-if, fails it too, and is
                    // left as it was.
                    foreach (Category C in doc.Settings.Categories)
                        if ((CategoriesIds.Contains(C.Id.ToString()) == true) & (C.get_AllowsVisibilityControl(VT) == true))
                            C.set_Visible(VT, true);
                        else if (C.get_AllowsVisibilityControl(VT) == true)
                        {
                            C.set_Visible(VT, false);
                        }

                    // Visibilities lines for imported categories
                    SetTemplateVisibilityLines(ViewTemplate);

                    // Delete all filters
                    var filterIds = VT.GetFilters();
                    // Every filter on the new template is removed, so it carries no filter
                    // overrides.
                    foreach (ElementId idF in filterIds)
                    {
                        VT.RemoveFilter(idF);
                    }

                    // Set _Discipline main as coordination _Scale 1:100
                    VT.Discipline = ViewDiscipline.Coordination;
                    // A scale value of 100 means 1:100.
                    VT.Scale = 100;

                    // Lock non controled _Scale
                    ElementId DetailLevelId = new ElementId((BuiltInParameter)(-1005151L));

                    // The id is built from a built-in parameter value; listing it as
                    // non-controlled leaves that setting to each view that uses the template.
                    VT.SetNonControlledTemplateParameterIds(new List<ElementId>() { DetailLevelId });
                    tr.Commit();

                    if (!Information.IsNothing((object)VT))
                        ViewTemplateId = VT.Id;
                    else
                        ViewTemplateId = null;
                }
                catch (Exception ex)
                {
                    // Any failure while configuring rolls back the whole creation, the renaming
                    // included, and yields a null id.
                    ProjectData.SetProjectError(ex);
                    tr.RollBack();
                    ViewTemplateId = null;
                    ProjectData.ClearProjectError();
                }

            }
            else
            {
                // For an existing template only the Lines category visibility, the scale and the
                // non-controlled parameter are refreshed; its name and other settings stay as
                // found.
                Transaction tr = new Transaction(doc, "Configure ViewTemplate ");
                tr.Start();
                try
                {
                    // Lines category set  visibility to true
                    foreach (Category C in doc.Settings.Categories)
                        if (Operators.CompareString(C.Id.ToString(), "-2000051", false) == 0)
                        {
                            if (Operators.CompareString(C.Name, "Lines", false) == 0)
                            {
                                C.set_Visible(ViewTemplate, true);
                                break;
                            }
                        }

                    ViewTemplate.Scale = 100;
                    // Lock non controled _Scale
                    ElementId DetailLevelId = new ElementId((BuiltInParameter)(-1005151L));

                    ViewTemplate.SetNonControlledTemplateParameterIds(new List<ElementId>() { DetailLevelId });
                    tr.Commit();
                }
                catch (Exception ex)
                {
                    // The changes are rolled back on failure, but the existing template's id is
                    // still returned below, so the constructor applies it anyway.
                    ProjectData.SetProjectError(ex);
                    tr.RollBack();
                    ProjectData.ClearProjectError();
                }

                ViewTemplateId = ViewTemplate.Id;
            }
            return ViewTemplateId;
        }

        /// <summary>
        /// Set Template visibility lines
        /// </summary>
        /// <param name="viewTemplate"></param>          
        public void SetTemplateVisibilityLines(Autodesk.Revit.DB.View viewTemplate)
        {
            // Switch off Imported catefories visibility
            SwithcOffImportedCategories(viewTemplate);
        }

        /// <summary>
        /// Switch off imported categories visibility
        /// </summary>
        /// <param name="viewTemplate"></param>
        public void SwithcOffImportedCategories(Autodesk.Revit.DB.View viewTemplate)
        {
            // Collects the categories used by import instances in the document and hides each one
            // in the given template; since this changes the template, it has to run inside an open
            // transaction, as it does from the creation branch.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            List<ImportInstance> importInstanceList = collector.OfClass(typeof(ImportInstance)).Cast<ImportInstance>().ToList();
            List<ElementId> importCategoryIdList = new List<ElementId>();
            foreach (ImportInstance importInstance in importInstanceList)
            {
                // Import instances without a category are skipped, and the Contains check keeps
                // each category id once even when many instances share it.
                if (!Information.IsNothing((object)importInstance.Category))
                {
                    ElementId CategId = importInstance.Category.Id;
                    if (!importCategoryIdList.Contains(CategId))
                        importCategoryIdList.Add(CategId);
                }
            }

            // Swithcc off visibility of this category in vue template
            foreach (ElementId categIds in importCategoryIdList)
            {
                Category category = Category.GetCategory(doc, categIds);
                if (category.get_AllowsVisibilityControl(viewTemplate))
                    category.set_Visible(viewTemplate, false);
            }
        }

        /// <summary>
        /// Apply view template to avtive view
        /// </summary>
        /// <param name="ViewTemplateId"></param>
        public void ApplyViewTemplateToActiveView(ElementId ViewTemplateId)
        {
            // Assigning the template and setting the scale share one transaction, so if either
            // step throws, neither change is committed.
            using (Transaction tr = new Transaction(doc, "Set View Template"))
            {
                tr.Start();
                doc.ActiveView.ViewTemplateId = ViewTemplateId;
                // Set _Scale
                doc.ActiveView.Scale = 100;
                tr.Commit();
            }
        }
    }
}
