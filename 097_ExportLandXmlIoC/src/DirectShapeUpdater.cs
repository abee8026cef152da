namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class DirectShapeUpdater : ViewSetup
{
    private UIDocument _uidoc;
    private static Document _document;
    private UIApplication _uiapp;
    /// <summary>
    /// The bool is kept together with the original color so that both can be restored later.
    /// </summary>
    private (Color, bool) _originalColor;
    private IList<View> _views;
    private ElementId _shapeId;

    /// <summary>
    /// Makes a 3D view active: the document's first one, or a new isometric view.
    /// </summary>
    public void SwitchTo3DView(UIApplication uiapp)
    {
        _uiapp = uiapp;
        _uidoc = uiapp.ActiveUIDocument;
        _document = _uidoc.Document;
        View3D view = new FilteredElementCollector(_document).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault(x => !x.IsTemplate);
        ViewFamilyType type = new FilteredElementCollector(_document).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
            .FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);
        if (view == null && type != null)
            view = View3D.CreateIsometric(_document, type.Id);
        if (view == null)
            return;

        _views = new List<View> { view };
        // The active view cannot change while the transaction is open, so the change is requested.
        _uidoc.RequestViewChange(view);
    }

    /// <summary>
    /// Colours the preview shape in the 3D view.
    /// </summary>
    public void Highlight(ElementId shapeId)
    {
        _shapeId = shapeId;
        var color = new Color(0, 128, 255);
        foreach (View view in _views ?? new List<View>())
            view.SetElementOverrides(shapeId, new OverrideGraphicSettings().SetProjectionLineColor(color).SetSurfaceForegroundPatternColor(color));
    }
}
