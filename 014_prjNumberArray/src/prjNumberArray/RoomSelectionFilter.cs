/*
 * Revit selection filter that lets the user pick only elements of the Rooms category and refuses
 * every reference pick.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace prjNumberArray
{
    public class RoomSelectionFilter : ISelectionFilter
    {
        private Document mDoc;

        public RoomSelectionFilter(Document document)
        {
            mDoc = null;
            mDoc = document;
        }

        public bool AllowElement(Element elem)
        {
            if (Information.IsNothing(elem))
                return false;

            // Elements without a category are rejected before their category Id is read.
            if (Information.IsNothing(elem.Category))
                return false;

            // The category id's integer value is compared with the `OST_Rooms` enum value.
            return elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Refusing every reference means only whole elements accepted by `AllowElement` can be
            // picked.
            return false;
        }
    }
}
