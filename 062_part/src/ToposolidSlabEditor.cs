using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using static HVAC.AppCommandExperiment.GeometryExtraction.bob;
using RTree;

namespace ResultingSurfaceIoC; // the surface tool's own global classes, with 177's: other parts hold global classes of the same names

internal sealed class ToposolidSlabEditor : SlabShapeWriter
{
    private readonly ISpatialIndexFactory spatialIndexFactory;
    private SlabShapeEditor shapeEditor;
    private Document document;
    private double baseHeight;
    private Toposolid toposolid;
    private double tolerance;
    public ToposolidSlabEditor(ISpatialIndexFactory x) => spatialIndexFactory = x;
    public void __n07baca2a2d090289af40a2f6(Toposolid x, double y)
    {
        document = x.Document;
        toposolid = x;
        tolerance = y;
        shapeEditor = x.GetSlabShapeEditor();
        EnableEditor(shapeEditor);
        baseHeight = GetBaseHeight(x);
    }
    public void __n07baca2a2d090289af40a2f6(IList<XYZ> x)
    {
        if (!x.Any()) return;
        var ttype = GetToposolidType();
        if (!HasVariableLayer(ttype)) return;
        var lowPt = x.Min(z => z.Z);
        var compZ = GetReferenceHeight(ttype);
        // Nothing changes when the lowest point is already above the reference height.
        if (lowPt > compZ) return;
        // Vertices go up by the gap and thickness shrinks by the same amount. For compZ 10 and a
        // low point of 7, vertices rise 3 and thickness drops 3.
        var delt = compZ - lowPt;
        OffsetVertices(delt);
        AddThickness(-delt);
    }
    /// <summary>
    /// 추가 th 대지높이.
    /// </summary>
    /// <param name="x">값</param>
    private void AddThickness(double x)
    {
        var z = GetThickness() + x;
        SetThickness(z);
    }
    /// <summary>
    /// 슬랩형상 세트 th 대지.
    /// </summary>
    /// <param name="x">값</param>
    private void SetThickness(double x)
    {
        var th = toposolid;
        th.get_Parameter(BuiltInParameter.TOPO_SLD_SHAPETHICKNESS)?.Set(x);
        document.Regenerate();
    }
    /// <summary>
    /// 세트 슬랩형상 꼭짓점 Z.
    /// </summary>
    /// <param name="x">값</param>
    private void OffsetVertices(double x)
    {
        var allPoints = GetVertices();
        // These are absolute target Zs. The writer below converts them to offsets from baseHeight.
        var valualZs = allPoints.Select(_ => _.Position.Z + x).ToList();
        var vss = allPoints;
        var newValueZs = valualZs;
        __n07baca2a2d090289af40a2f6(vss, newValueZs);
    }
    /// <summary>
    /// 꼭짓점 리스트 추출 지형 슬랩형상.
    /// </summary>
    /// <returns>꼭짓점 리스트</returns>
    private IList<SlabShapeVertex> GetVertices()
    {
        var cxt = shapeEditor;
        return cxt.SlabShapeVertices.Cast<SlabShapeVertex>().ToList();
    }
    /// <summary>
    /// 기저 대지높이를 추출.
    /// </summary>
    /// <param name="x">지탱추출</param>
    /// <returns>기준 Th </returns>
    private double GetReferenceHeight(ToposolidType x)
    {
        var res = GetLevelElevation();
        var th = GetThickness();
        var comp = x.GetCompoundStructure();
        var idx = comp.VariableLayerIndex;
        var w = comp.GetLayerWidth(idx);
        // Reference is level elevation plus thickness minus the variable layer width.
        return res + th - w;
    }
    /// <summary>
    /// 추출 대지높이 TH.
    /// </summary>
    /// <returns>th</returns>
    private double GetThickness()
    {
        return toposolid.get_Parameter(BuiltInParameter.TOPO_SLD_SHAPETHICKNESS)?.AsDouble() ?? 0.0;
    }
    /// <summary>
    /// 추출 레벨 높이.
    /// </summary>
    /// <returns>숙성 높이</returns>
    private double GetLevelElevation()
    {
        return document.GetElement(toposolid.LevelId) is Level lvl ? lvl.ProjectElevation : 0.0;
    }
    /// <summary>
    /// 복합적 구조 Exists.
    /// </summary>
    /// <param name="x">대지 타입</param>
    /// <returns>어떤 의미를 가질 수 있다</returns>
    private bool HasVariableLayer(ToposolidType x)
    {
        // A null type makes the lifted comparison false, so it counts as having no variable layer.
        return x?.GetCompoundStructure().VariableLayerIndex > -1;
    }
    /// <summary>
    /// 추출 Slab 타입.
    /// </summary>
    /// <returns>지탱형식</returns>
    private ToposolidType GetToposolidType()
    {
        return document.GetElement(toposolid.GetTypeId()) as ToposolidType;
    }
    /// <summary>
    /// 얻기 Base 높이.
    /// </summary>
    /// <param name="x">비탑솔리드id</param>
    /// <returns>기초높이</returns>
    private double GetBaseHeight(Toposolid x)
    {
        var lElev = (document.GetElement(x.LevelId) as Level).ProjectElevation;
        var th = x.get_Parameter(BuiltInParameter.TOPO_SLD_SHAPETHICKNESS).AsDouble();
        return lElev + th;
    }
    /// <summary>
    /// 쓸 수 있는 슬랩형상.
    /// </summary>
    /// <param name="x">슬랩 형상 편집기</param>
    private void EnableEditor(SlabShapeEditor x)
    {
        if (x.IsEnabled) return;
        x.Enable();
        // Regenerate after enabling so the editor exposes its vertices before any are read.
        document.Regenerate();
    }
    /// <summary>
    /// 제지하다.
    /// </summary>
    /// <param name="x">편집기</param>
    /// <returns>Rtree</returns>
    private RTree<SlabShapeVertex> BuildVertexTree(SlabShapeEditor x)
    {
        var tree = new RTree<SlabShapeVertex>();
        // Only vertices passing gph are indexed, each under a box sized by tolerance.
        var lst = x.SlabShapeVertices.Cast<SlabShapeVertex>().Where(_ => _.Position.Z.gph()).ToList();
        foreach (var pt in lst)
        {
            var rect = spatialIndexFactory.__n8fdc364f70661d7a5c866a38(
                pt.Position, tolerance, false);
            tree.Add(rect, pt);
        }
        return tree;
    }
    /// <summary>
    ///세트 Vertexes.
    /// </summary>
    /// <param name="x">추가 포인트</param>
    public void AddPoints(IList<XYZ> x)
    {
        if (!x.Any()) return;
        // Failures from AddPoints are discarded, and the document is regenerated either way.
        try { shapeEditor.AddPoints(x); } catch { }
        document.Regenerate();
    }
    /// <summary>
    /// 지탱 vertexes.
    /// </summary>
    /// <param name="x">슬랩 형상 꼭짓점</param>
    /// <param name="y">쓰레스홀드</param>
    public void __n07baca2a2d090289af40a2f6(
        IList<SlabShapeVertex> x,
        IList<double> y)
    {
        if (!x.Any()) return;
        for (var v = 0; v < x.Count; v++)
        {
            var val = x[v];
            // ModifySubElement takes an offset from baseHeight (level elevation plus thickness at
            // setup). With Z 105 and base 100, the offset is 5.
            var pos = y[v] - baseHeight;
            shapeEditor.ModifySubElement(val, pos);
        }
    }
    /// <summary>
    /// 삭제 vertexes.
    /// </summary>
    /// <param name="x">슬랩 형상 꼭짓점</param>
    public void __n07baca2a2d090289af40a2f6(IList<SlabShapeVertex> x)
    {
        if (!x.Any()) return;
        // Regenerate once after all deletions rather than after each point.
        foreach (var p in x) shapeEditor.DeletePoint(p);
        document.Regenerate();
    }
    /// <summary>
    /// 제지하다 Creases.
    /// </summary>
    /// <param name="x">선</param>
    public void __n07baca2a2d090289af40a2f6(IList<Line> x)
    {
        var vtxHash = BuildVertexTree(shapeEditor);
        for (var ln = 0; ln < x.Count; ln++)
        {
            var lnz = x[ln];
            // The hash set collapses both ends onto one vertex. Such a line then has one entry and
            // draws no split line.
            var eps = Enumerable.Range(0, 2).Select(lnz.GetEndPoint)
                .Select(y => FindVertex(y, vtxHash)).Where(_ => _ != null && _.Position.Z.gph()).ToHashSet().ToList();
            if (eps.Count == 2)
                shapeEditor.DrawSplitLine(eps[0], eps[1]);
        }
    }
    /// <summary>
    /// 추출 슬랩형상 꼭짓점.
    /// </summary>
    /// <param name="x">엑스</param>
    /// <param name="y">와이</param>
    /// <returns>슬랩 형상 꼭짓점</returns>
    private SlabShapeVertex FindVertex(XYZ x, RTree<SlabShapeVertex> y)
    {
        var rect = spatialIndexFactory.__n8fdc364f70661d7a5c866a38(
            x, tolerance, false);
        // Picks the nearest vertex inside the tolerance box, or null when none is near.
        return y.Intersects(rect).Where(_ => _ != null)
            .OrderBy(z => z.Position.DistanceTo(x))
            .FirstOrDefault();
    }
    /// <summary>
    /// 지탱 outline.
    /// </summary>
    /// <param name="x">슬랩 형상 crease</param>
    public void __n07baca2a2d090289af40a2f6(IList<SlabShapeCrease> x)
    {
        var eps = new List<SlabShapeVertex>();
        var pos = new List<XYZ>();
        var withInserts = false;
        foreach (var crs in x)
        {
            var vertices = crs.EndPoints.Cast<SlabShapeVertex>().ToList();
            // The first endpoint passing gph stands for the crease. Creases with none get a
            // midpoint drawn instead.
            var eex = vertices.FirstOrDefault(_ => _.Position.Z.gph());
            if (eex != null)
            {
                eps.Add(eex);
                pos.Add(eex.Position);
                continue;
            }
            withInserts = true;
            var midP = (vertices[0].Position + vertices[1].Position) * .5;
            var new0 = shapeEditor.DrawPoint(midP);
            if (new0 != null)
                eps.Add(new0);
        }
        // Regenerate only when points were drawn, so the new vertices are in place before use.
        if (withInserts)
            document.Regenerate();
        if (!CollectionChecks.cfd(eps)) return;
        // This removes every collected vertex. Only the positions of the kept endpoints are added
        // back, so drawn midpoints are not re-added.
        __n07baca2a2d090289af40a2f6(eps);
        AddPoints(pos);
    }
}
