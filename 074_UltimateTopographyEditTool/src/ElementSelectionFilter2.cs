using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

// ReSharper disable WrongNamespace

internal sealed class ElementSelectionFilter2 : ISelectionFilter {
    public ElementSelectionFilter2(ISelectionFilterFactory typeSelectionFilterFactory) {
        _typeSelectionFilterFactory = typeSelectionFilterFactory;
    }

    public bool AllowElement(Element elem) {
        return _typeSelectionFilterFactory.IsAllowedElement(elem);
    }

    /// <summary>
    /// Every reference on an allowed element is accepted; only the element check filters.
    /// </summary>
    public bool AllowReference(Reference reference, XYZ position) {
        return true;
    }

    private readonly ISelectionFilterFactory _typeSelectionFilterFactory;
}
