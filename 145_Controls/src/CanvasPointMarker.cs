/*
 * Holds the state of one curve anchor point drawn on the canvas. This covers where it was picked
 * on screen, its in-canvas control data and temporary graphics, the image paths for its visual
 * states, the DirectShape that represents it, and whether it is restricted or may move. It reports
 * its Id and always reports the Point selection kind.
 */
using Autodesk.Revit.DB;
using Controls;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CanvasPointMarker : CurveAnchor, IPanelState
{
    private bool _IsPointPickedFromScreen;       
    private XYZ _PositionPickedFromScreen;      
    private readonly Autodesk.Revit.DB.InCanvasControlData _InCanvasControlData;     
    private string _ImageSelected;
    private string _ImageDeselected;
    private string _ImageMovingAllowed;
    private string _ImageMovingDenied;
    private string _ImageStricted;
    private readonly TemporaryGraphicsManager _TemporaryGraphicsManager;
    private int _Id;
    private readonly Document _Document;   
    private string _ImagePath;
    private readonly IVisibilityController _AdditionalUtils;
    private DirectShape _DirectShapePoint;
    private bool _IsStrictedPoint;
    private bool _IsMoveAllowed;
    private readonly Reference _CylinderReference;
    private RTree.Rectangle _Rectangle;
    private System.Drawing.Point? _Cache;
    public int Id=> _Id;
    public SelectedElementKind Type=> SelectedElementKind.Point;
}
