using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Whether a picked reference can be drawn from: the application gives the document and its active
/// view, and the selection filter factory decides (curves, edges, polylines, property lines and
/// edges of faces seen edge-on, also in links).
/// </summary>
internal sealed class ReferenceValidator : IReferenceValidator
{
    private readonly SelectionFilterFactory _selectionFilterFactory;
    private Document _document;
    private View _view;

    public ReferenceValidator(SelectionFilterFactory selectionFilterFactory)
    {
        _selectionFilterFactory = selectionFilterFactory;
    }

    public void Validate(UIApplication uiApplication)
    {
        _document = uiApplication.ActiveUIDocument.Document;
        _view = uiApplication.ActiveUIDocument.ActiveGraphicalView;
    }

    public bool Validate(Reference reference)
    {
        if (reference is null || _document is null) return false;
        return _selectionFilterFactory.IsSupportedReference(_document, reference, _view);
    }
}
