/*
 * Plain state holder for the tool's current mode. The main command and the active document are
 * exposed through properties. Selection, drag, cursor, view, index and edit-mode state sit in
 * private fields, and the constructor leaves all of them at defaults.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Controls;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ModeController : IToolHost
{
    private ToolCommand mainMode;
    private SelectionResult selectionResult;
    private aqo toolState;
    private HighlightAction highlightAction;
    private bool isActive;
    private awa activeTool;
    private Direction direction;
    private aal currentItem;
    private BoundKind boundKind;
    /// <summary>
    /// A screen point in System.Drawing coordinates, not a model XYZ.
    /// </summary>
    private System.Drawing.Point cursorPoint;
    private bool isDragging;
    private bool isSelecting;
    private Document document;
    private IList<View> views;
    private int firstIndex;
    private int secondIndex;
    private SurfaceMatchMode surfaceMatchMode;
    private SketchEditMode sketchEditMode;
    private agi topoContext;
    private ElementId elementId;

    public ModeController()
    {
    }

    /// <summary>
    /// No checks in either accessor, so null or any command value is stored as given.
    /// </summary>
    public ToolCommand MainMode
    {
        get
        {
            return mainMode;
        }
        set
        {
            mainMode = value;
        }
    }

    public Document Document
    {
        get
        {
            return document;
        }
        set
        {
            document = value;
        }
    }
}
