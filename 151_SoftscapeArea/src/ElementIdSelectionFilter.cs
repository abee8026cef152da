/*
 * Selection filter for Revit picking that lets through only the elements whose ids were given at
 * construction and leaves references unfiltered.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;

internal sealed class ElementIdSelectionFilter : ISelectionFilter
{
    #region Private Fields

    private readonly IList<ElementId> _elementIds;

    #endregion


    #region Constructor

    /// <summary>
    /// A null collection and null entries are both dropped, so a null argument means that no
    /// element is ever allowed.
    /// </summary>
    public ElementIdSelectionFilter(ICollection<ElementId> elementIds)
    {
        if (elementIds == null)
        {
            _elementIds = new List<ElementId>();
        }
        else
        {
            _elementIds = elementIds.Where(p => p != null).ToList();
        }
    }

    #endregion


    #region Interface Implementations

    public bool AllowElement(Element elem)
    {
        return _elementIds.Contains(elem.Id);
    }

    /// <summary>
    /// Every reference is accepted; the id check happens only in AllowElement.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }

    #endregion
}
