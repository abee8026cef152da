using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Lowers a toposolid so the bottom of its variable layer sits at or below the lowest given point,
/// then raises the offset by the same amount so the top surface stays put.
/// </summary>
internal sealed class PageCache : IPointSetter
{
    private readonly IElementEditor _elementEditor;
    private Document _document;

    public PageCache(IElementEditor elementEditor)
    {
        _elementEditor = elementEditor;
    }

    public void Shift(Toposolid toposolid, IList<XYZ> curvesSource)
    {
        // An empty list would make Min throw, so it returns before touching the document.
        if (!curvesSource.Any()) return; // Nếu không có điểm nào thì không làm gì cả

        // Must run first because every later helper reads _document.
        Initialize(toposolid); // Khởi tạo các thứ cần thiết

        ToposolidType toposolidType = GetToposolidType(); // Tìm Toposolid Type

        // Nếu không phải variable layer thì thôi 
        if (!IsVariableLayer(toposolidType)) return;

        double minZTopo = curvesSource.Min(e => e.Z); // Z nhỏ nhất trong tất cả các điểm
        double minZTopoType = GetMinElevation(toposolid, toposolidType); // Min elevation của variable layer
        // Equal Z still shifts by zero; only a point strictly above the layer bottom skips the
        // edit.
        if (minZTopo > minZTopoType) return; // Nếu minimum Z của topo nằm trên mặt của variable layer thì mình sẽ không làm gì cả

        // Example: layer bottom at 10.0 and lowest point at 7.5 gives diff 2.5, vertices move down
        // 2.5 and the offset drops by 2.5.
        double diff = minZTopoType - minZTopo;
        // Vertices are edited before the offset changes, because Shift reads the current offset
        // through GetBaseElevation.
        Shift(toposolid, diff);
        // The negative sign matches the downward shift applied to the vertices.
        SetTopElevation(toposolid, -diff);
    }

    /// <summary>
    /// Hàm tìm Toposolid Type, nếu document không có Toposolid Type hợp lệ
    /// Hàm sẽ trả về null
    /// </summary>
    /// <returns>ToposolidType</returns>
    private ToposolidType GetToposolidType() => _document.GetElement(_elementEditor.GetToposolidType().GetId()) as ToposolidType;

    /// <summary>
    /// Hàm dùng để thay đổi elevation của cả Topography
    /// </summary>
    /// <param name="toposolid">Toposolid</param>
    /// <param name="diff">Diff to shift</param>
    private void SetTopElevation(Toposolid toposolid, double diff)
    {
        double offset = GetOffset(toposolid) + diff;
        SetOffset(toposolid, offset);
        _document.Regenerate();
    }

    private void SetOffset(Toposolid toposolid, double value)
    {
        toposolid
        .get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM)?.Set(value);
        _document.Regenerate();
    }

    private void Shift(Toposolid toposolid, double diff)
    {
        double baseElevation = GetBaseElevation(toposolid);

        // Thay đổi cao độ các điểm của Toposolid
        using (var slabShapeEditor = toposolid.GetSlabShapeEditor())
        {
            // Lấy hết ra các cái vertices
            IList<SlabShapeVertex> slabShapeVertices = Vertices(slabShapeEditor);

            foreach (SlabShapeVertex vertex in slabShapeVertices)
            {
                // ModifySubElement takes a height relative to the solid's base, so the level
                // elevation plus offset is subtracted from the absolute Z.
                double value = vertex.Position.Z + diff - baseElevation;
                slabShapeEditor.ModifySubElement(vertex, value);
            }
        }
    }

    /// <summary>
    /// Lấy ra cao độ của level cộng với offset của Toposolid
    /// </summary>
    /// <param name="toposolid">Đối tượng hiện tại</param>
    /// <returns></returns>
    private double GetBaseElevation(Toposolid toposolid)
    {
        // Unlike GetElevation, this has no fallback and throws if LevelId does not resolve to a
        // Level.
        double elevation = (_document.GetElement(toposolid.LevelId) as Level).ProjectElevation;
        double offset = toposolid.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM).AsDouble();
        return elevation + offset;
    }

    /// <summary>
    /// Lấy ra cao độ đáy của variable layer
    /// </summary>
    /// <param name="toposolid">Đối tượng hiện tại</param>
    /// <returns></returns>
    private double GetMinElevation(Toposolid toposolid, ToposolidType toposolidType)
    {
        double elevation = GetElevation(toposolid);
        double offset = GetOffset(toposolid);

        CompoundStructure compoundStructure = toposolidType.GetCompoundStructure();
        int index = compoundStructure.VariableLayerIndex;
        double widthBottomLayer = compoundStructure.GetLayerWidth(index);

        // Level elevation plus offset, minus the variable layer width; for example 10 + 2 - 1.5
        // gives 10.5.
        double warpingHeight = elevation + offset - widthBottomLayer;
        return warpingHeight;
    }

    /// <summary>
    /// Lấy ra value của parameter <see cref="BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM"/>
    /// </summary>
    /// <param name="toposolid">Đối tượng hiện tại</param>
    /// <returns></returns>
    private double GetOffset(Toposolid toposolid)
    {
        Parameter parameter = toposolid.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM);
        double currentElevation = parameter == null ? 0 : parameter.AsDouble();
        return currentElevation;
    }

    /// <summary>
    /// Lấy ra giá trị elevation của level mà topo solid host đó. 
    /// </summary>
    /// <param name="toposolid">Đối tượng hiện tại</param>
    /// <returns></returns>
    private double GetElevation(Toposolid toposolid) 
        => _document.GetElement(toposolid.LevelId) is Level level ? level.ProjectElevation : 0;

    /// <summary>
    /// Lấy ra danh sách vertices
    /// </summary>
    /// <param name="slabShapeEditor">SlabShapeEditor</param>
    /// <returns></returns>
    private IList<SlabShapeVertex> Vertices(SlabShapeEditor slabShapeEditor)
    {
        // Vertices are only listed after shape editing is enabled, so it is turned on here first.
        if (!slabShapeEditor.IsEnabled) slabShapeEditor.Enable();
        return slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList();
    }

    /// <summary>
    /// Hàm khởi tạo document từ Toposolid
    /// </summary>
    /// <param name="toposolid">Toposolid</param>
    private void Initialize(Toposolid toposolid) => _document = toposolid.Document;

    /// <summary>
    /// Kiểm tra xem Toposolid Type đang xét có phải là variable layer hay không
    /// </summary>
    /// <param name="toposolidType">ToposolidType</param>
    /// <returns></returns>
    private bool IsVariableLayer(ToposolidType toposolidType) => toposolidType?.GetCompoundStructure().VariableLayerIndex > -1;
}
