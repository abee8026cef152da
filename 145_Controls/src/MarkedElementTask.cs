/*
 * Stores the sketch editor, settings values, element marker, element styler and element cache for
 * an IElementHighlighter; the constructor assigns only these five.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class MarkedElementTask : IElementHighlighter
{
    private readonly ISketchEditor sketchEditor;
    private readonly ISettingsValues settingsValues;
    private readonly IElementMarker elementMarker;
    private readonly IElementStyler elementStyler;
    private readonly ElementCache elementCache;
    /// <summary>
    /// The constructor does not set survived or doc, so both stay null until assigned, and any
    /// reader of survived must allow for that.
    /// </summary>
    private HashSet<IPanelState> survived;
    private Document doc;
    public MarkedElementTask(ISketchEditor sketchEditor, ISettingsValues settingsValues, IElementMarker elementMarker, IElementStyler elementStyler, ElementCache elementCache)
    {
        this.sketchEditor = sketchEditor;
        this.settingsValues = settingsValues;
        this.elementMarker = elementMarker;
        this.elementStyler = elementStyler;
        this.elementCache = elementCache;
    }

}
