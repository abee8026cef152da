/*
 * Keeps the sketch state and value provider that it receives at construction, together with the
 * Revit document and UI application handles.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class ApplicationContext : ContextBase
{
    private readonly SketchStateBase _sketchState;
    private readonly ValueProvider _valueProvider;
    /// <summary>
    /// The constructor does not set this field or _uiApplication, so both stay null until something
    /// assigns them.
    /// </summary>
    private Document _document;
    private UIApplication _uiApplication;

    public ApplicationContext(SketchStateBase sketchState, ValueProvider valueProvider)
    {
        _sketchState = sketchState;
        _valueProvider = valueProvider;
    }
}
