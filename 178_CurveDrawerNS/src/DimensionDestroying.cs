using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Pick filter for the drawer's own shapes (the shapes its schema marks), to pick what to delete.
/// </summary>
internal sealed class DimensionDestroying : ISelectionFilter
{
    private readonly ElementFilterFactory _elementFilterFactory;

    public DimensionDestroying(UIApplication uiApplication)
    {
        _elementFilterFactory = ServiceLocator.Get<ElementFilterFactory>();
    }

    public bool AllowElement(Element element) => element is DirectShape && _elementFilterFactory.Filter(element);

    public bool AllowReference(Reference reference, XYZ position) => true;
}
