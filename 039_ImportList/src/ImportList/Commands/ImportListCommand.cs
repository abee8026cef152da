/*
 * Runs the import-list command from Revit. It first checks that a valid, active project document
 * is open, then passes that document to ImportListStarter. The starter's Init must succeed before
 * Start creates and runs an ImportListController. The starter also keeps the points handed back
 * through CallAfterExecuting, and has a check that accepts only model, one-level-based family
 * symbols.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ImportList.UI.Views.Windows;
using System.Collections.Generic;
using System.Linq;

namespace ImportList.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class ImportListCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {

            var rvtAppLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            var authCheck = new CheckMulti.clCheck(commandData.Application, rvtAppLocation);

            UIApplication uiApp = commandData.Application;



            // Each guard returns Failed without setting a message: no valid active UI document, no
            // valid document, or a family document rather than a project.
            if (uiApp.ActiveUIDocument?.IsValidObject != true)
                return Result.Failed;

            if (uiApp.ActiveUIDocument.Document?.IsValidObject != true)
                return Result.Failed;

            if (uiApp.ActiveUIDocument.Document.IsFamilyDocument != false)
                return Result.Failed;
            ImportListStarter starter = new ImportListStarter(uiApp.ActiveUIDocument.Document);
            // Init must return true before Start is called; otherwise the command ends as Failed.
            var canStart = starter.Init();
            if (!canStart) return Result.Failed;
            starter.Start();
            return Result.Succeeded;
        }
    }

    public partial class ImportListStarter
    {
        Document doc;

        private ImportListWindow window;

        public bool IsStartedFromTopographyTools = false;
        public List<XYZ> Points = new List<XYZ>();
        public ImportListStarter(Document doc, bool isStartedFromTopographyTools = false)
        {
            this.doc = doc;
            this.IsStartedFromTopographyTools = isStartedFromTopographyTools;
        }
        public void Start()
        {
            var bv = new ImportListController(doc, this, window);
            bv.Run();
        }
        /// <summary>
        /// Accepts an element only if every check passes in turn: it is valid, its category is
        /// listed among the document's categories, the category is a model category, it is an
        /// element type and a FamilySymbol, and its family is placed by one level.
        /// </summary>
        private bool IsFamilyTypeValidToSelectByCategory(Element el)
        {
            if (el?.IsValidObject != true)
                return false;
            if (!el.Document.Settings.Categories.Cast<Category>().Any(x => x.Id.Equals(el.Category.Id)))
                return false;
            if (!el.Category.CategoryType.Equals(CategoryType.Model))
                return false;
            if (!(el is ElementType))
                return false;
            var fs = el as FamilySymbol;
            if (fs == null)
                return false;
            if (!fs.Family.FamilyPlacementType.Equals(FamilyPlacementType.OneLevelBased))
                return false;
            return true;
        }

        public void CallAfterExecuting(List<XYZ> points)
        {
            this.Points = points;
        }

        private bool IsFamilyTypeValidToSelectByCategory(FamilySymbol fs)
        {
            // The cast makes the call bind to the Element overload. Without it, overload
            // resolution would pick this FamilySymbol overload again and recurse without end.
            return IsFamilyTypeValidToSelectByCategory(fs as Element);
        }
    }
}
