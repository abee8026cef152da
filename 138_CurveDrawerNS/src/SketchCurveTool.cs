/*
 * Holds the state of a curve-sketching tool: Revit selection, document and application handles,
 * the sketch state and settings, and the picker, preview, processing and drawing helpers it uses.
 * Every field except _curves, _isRunning and _pickCount is readonly, so only those three can
 * change after construction.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

internal sealed class SketchCurveTool : CurveToolBase
{
    private IList<Curve> _curves;
    private readonly Selection _selection;
    private readonly DrawerContext _context;
    private readonly UIApplication _uiApplication;
    private readonly ValueProvider _valueProvider;
    private readonly SketchDrawer _sketchDrawer;
    private readonly DrawingService _drawingService;
    private readonly SketchStateBase _sketchState;
    private readonly ToolSettings _toolSettings;
    private readonly PointPicker _pointPicker;
    private readonly PreviewRenderer _previewRenderer;
    private readonly CurveProcessor _curveProcessor;
    private bool _isRunning;
    private readonly ModeController _modeController;
    private readonly CurveEventSource _curveEventSource;
    private readonly DocumentHelper _documentHelper;
    private readonly ElementFilter2 _elementFilter;
    private readonly CurvePicker _curvePicker;
    private int _pickCount;
    private readonly UIDocument _uiDocument;
}
