using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenriTro.Refactoring.UIRevit
{
    public static class ZoomToFit
    {
        /// <summary>
        /// Zooms the open window of the document's active view so that everything in the view is seen.
        /// Nothing happens when that view has no open window.
        /// </summary>
        public static void Run(Document doc, UIDocument uidoc)
        {
            uidoc.GetOpenUIViews().FirstOrDefault(v => v.ViewId == doc.ActiveView.Id)?.ZoomToFit();
        }
    }
}
