/*
 * Visual for one sketch element, built from HelixToolkit SharpDX models: two line models, a mesh
 * and a billboard text label, grouped. It tracks start and end points, an active flag, a line
 * style and callbacks for point and text changes, refresh and selection.
 */
using System;
using Autodesk.Revit.DB;
using HelixToolkit.Wpf.SharpDX;

internal class SketchElementView
{
    /// <summary>
    /// Protected fields are open to subclasses, while private ones stay internal to this class.
    /// </summary>
    protected readonly LineGeometryModel3D mainLine;
    protected readonly LineGeometryModel3D secondLine;
    protected readonly CurveSettings2 viewport;
    private readonly EnvCurveSource m_curveSource;
    protected readonly BillboardTextModel3D labelModel;
    private readonly GroupModel3D m_group;
    protected readonly BillboardSingleText3D singleLabel;
    protected readonly DocumentBase labelBuilder;
    private XYZ m_startPoint;
    private XYZ m_endPoint;
    protected readonly MeshGeometryModel3D meshModel;
    private Action<XYZ> m_onPointChanged;
    private Action<string> m_onTextChanged;
    private bool m_isActive;
    protected readonly ModifyDialogContext modifyContext;
    protected readonly CurveFilterCache geometryHelper;
    private Action m_onRefresh;
    private Action<SketchElementView> m_onSelected;
    /// <summary>
    /// Public, mutable position fields with no range checks.
    /// </summary>
    public int index;
    public int rowIndex;
    public int columnIndex;
    private LineStyle m_lineStyle;
}
