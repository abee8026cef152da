/*
 * Picking filter that admits only ImportInstance elements, whether the element is offered directly
 * or through a reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace DWGRCS.Common.Filters;

/// <summary>
/// Класс реализует выделение только нужного типа элементов
/// </summary>
public class clSelectImportInstanceFilter : ISelectionFilter
{
    /// <summary>
    /// Document kept from the constructor; it is needed to resolve a reference's ElementId back to
    /// an element.
    /// </summary>
    Document Doc = null;

    public clSelectImportInstanceFilter(Document Docum)
    {
        Doc = Docum;
    }

    public bool AllowElement(Element element)
    {
        if (element is ImportInstance)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool AllowReference(Reference refer, XYZ point)
    {
        // A reference only carries an id, so the element is looked up in the stored document
        // before its type is tested.
        Element e = Doc.GetElement(refer.ElementId);

        if (e is ImportInstance)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
