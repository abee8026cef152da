/*
 * Runs as a Revit external event to re-edit a sketch. Execute prepares the edit, clears any
 * drawing, and tries to process the sketch with _result. On failure it may cancel and stops. On
 * success it processes again between a saved and a restored view state, then switches to
 * sketch-edit mode.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Provides external event handling for editing a sketch while keeping the active view state.
/// </summary>
internal sealed partial class ViewEditExternalHandler: IElementStyler2, IExternalEventHandler
{
    private readonly EventService _sketch;
    private readonly IViewNavigator _viewNavigator;
    private readonly IInnerLineStyler _moveCurveOnPlaneManager;
    private readonly IDrawingController _boolInspectElement;
    private ExternalEvent? _externalEvent;
    private ElementId? _boundaryId;
    private ColorScheme? _result;
    private Document? _document;

    public ViewEditExternalHandler(EventService sketch, IViewNavigator viewNavigator, IInnerLineStyler moveCurveOnPlaneManager, IDrawingController boolInspectElement)
    {
        _sketch = sketch;
        _viewNavigator = viewNavigator;
        _moveCurveOnPlaneManager = moveCurveOnPlaneManager;
        _boolInspectElement = boolInspectElement;
    }

    public void Execute(UIApplication application)
    {
        this.PrepareEdit(application);
        _boolInspectElement.ClearDrawing();

        // On failure, Cancel runs only when the parameterless Process returns true. The method
        // then returns without touching the view or the mode.
        if (!_sketch.Process(_result))
        {
            if (_sketch.Process())
                _sketch.Cancel();

            return;
        }

        this.PrepareEdit(_boundaryId);
        this.PrepareEdit();
        // The active view state is saved just before the second Process call and restored just
        // after it.
        _viewNavigator.Save(application.ActiveUIDocument);
        _sketch.Process(_result);
        _viewNavigator.Restore();
        // The mode switch is reached only on the success path.
        ApplicationHost.GetModeSwitcher().SwitchMode(SketchEditMode.EditSketch);
    }

    public string GetName() => ConstantDecoder.Decode(609445643);
}
