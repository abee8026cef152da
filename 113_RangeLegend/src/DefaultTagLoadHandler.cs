/*
 * Loads a default material tag family into the captured document from an external event, then
 * gives the settings view model every material tag symbol in the document together with the chosen
 * family name. If a family already has the base name, a numeric suffix is appended to get an
 * unused name before the family path is looked up.
 */
using System.Linq;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Entities.DefaultMaterialManagerNS;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RangeLegend.Views.RangeLegendSettings.VM;


sealed class DefaultTagLoadHandler
    : IExternalEventHandler
{
    private Document _doc;

    public DefaultTagLoadHandler(Document p_doc)
    {
        _doc = p_doc;
    }


    public void Execute(UIApplication app)
    {
        var defaultMaterialFinder = IoCContainer.ResolveMain<IDefaultMaterialManager>();
        string tagFamilyName = @"RT_mat_MTagSimpleColor";

        var element = new FilteredElementCollector(_doc)
            .OfClass(typeof(Family))
            .ToElements();
        if (element.Any(e => e.Name.Equals(tagFamilyName)))
        {

            // Takes the smallest suffix that no family name matches. With the base name and base
            // plus "0" both present, i reaches 1 and the name ends in 1.
            tagFamilyName = tagFamilyName + Enumerable.Range(0, int.MaxValue).FirstOrDefault(i => !element.Any(e => e.Name.Equals(tagFamilyName + i.ToString()))).ToString();
        }

        string path = defaultMaterialFinder.GetDefaultTagFamily(tagFamilyName);

        using (var trans = new Transaction(_doc))
        {
            trans.Start("Load RT_mat_MultiColor");
            _doc.LoadFamily(path);
            trans.Commit();

            ViewModelManager.SetMaterialTagListAndSelectedMat(
                new System.Collections.ObjectModel.ObservableCollection<Element>(
                    new FilteredElementCollector(_doc)
                        .OfClass(typeof(FamilySymbol))
                        .OfCategory(BuiltInCategory.OST_MaterialTags)
                        .ToElements()),
                tagFamilyName
                );
        }
    }

    public string GetName()
    {
        return "RangeLegendMaterialTagFinder";
    }
}
