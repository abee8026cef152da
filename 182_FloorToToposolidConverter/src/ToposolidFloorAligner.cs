using System;
using System.Linq;
using Autodesk.Revit.DB;
internal sealed class ToposolidFloorAligner : FloorLinker
{
    private const double Tolerance = 0.00001;
    private readonly IElevationShifter _extrudeMinZUpdater;
    private Document _doc;
    public ToposolidFloorAligner(IElevationShifter extrudeMinZUpdater)
    {
        _extrudeMinZUpdater = extrudeMinZUpdater;
    }
    /// <summary>
    /// Exits early on a null argument or a toposolid type without a variable layer, and when the
    /// thickness gap or the clamped adjustment is under Tolerance, so near-equal pairs are never
    /// rewritten.
    /// </summary>
    public void AlignToFloor(Toposolid toposolid, Floor floor)
    {
        if (toposolid == null || floor == null)
            return;
        SetDoc(toposolid);
        //first check if the toposolid type has a variable layer.
        if (!IsVariableTypeLayerToposolidType(toposolid.GetTypeId()))
            return;
        var floorThickness = GetThickness(floor, floor.GetTypeId());
        var toposolidThickness = GetThickness(toposolid, toposolid.GetTypeId());
        // Negative when the toposolid is thicker than the floor; that value is passed on
        // unclamped.
        var diference = floorThickness - toposolidThickness;
        if (Math.Abs(diference) < Tolerance)
            return;

        var extrusionAdj = GetToposolidExtrusionAdj(diference, toposolid);
        if (Math.Abs(extrusionAdj) < Tolerance)
            return;
        SetToposolidExtrusionDirection(toposolid, extrusionAdj);
    }
    private void SetToposolidExtrusionDirection(Toposolid toposolid, double extrusionAdj)
    {
        _extrudeMinZUpdater.UpdateShiftedOpenings(toposolid, extrusionAdj);
    }

    /// <summary>
    /// A positive gap is capped at the room between the lowest top point and the current extrusion
    /// base, e.g. top 10, base 8, gap 3 gives 2.
    /// </summary>
    private double GetToposolidExtrusionAdj(double value, Toposolid toposolid)
    {
        if (value < 0)
            return value;
        var toposolidHeight = GetToposolidZExtrusion(toposolid);
        return Math.Min(GetSingleValueOffsetZ(toposolid) - toposolidHeight, value);
    }

    /// <summary>
    /// Returns the lowest Z offset of the host object.
    /// If the shape has vertices the lowest vertex is used,
    /// otherwise the top faces are looked at.
    /// </summary>
    /// <param name="hostObject"></param>
    /// <returns></returns>
    private double GetSingleValueOffsetZ(HostObject hostObject)
    {
        var slabEditor = GetSlabEditor(hostObject);
        if (slabEditor == null)
            return 0;
        // Enabling the shape editor changes geometry, so the document is regenerated before the
        // vertices are read.
        if (!slabEditor.IsEnabled)
        {
            slabEditor.Enable();
            _doc.Regenerate();
        }
        var verts = slabEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList();
        //if it is slopped type it will have vertices
        if (verts.Any())
            return verts.Min(x => x.Position.Z);
        //if it is trapeze then it will not have vertices
        return GetTrapezeValue(hostObject);
    }

    /// <summary>
    /// If it is a trapeze element we can check the faces.
    /// Min will give the lowest point
    /// </summary>
    /// <param name="hostObject"></param>
    /// <returns></returns>
    private double GetTrapezeValue(HostObject hostObject)
    {
        // Min throws when no top face resolves to a Face.
        return HostObjectUtils.GetTopFaces(hostObject)
            .Select(hostObject.GetGeometryObjectFromReference)
            .Where(x => x is Face)
            .Cast<Face>()
            .Min(GetMinZValue);
    }

    /// <summary>
    /// Min vertex form the collection of vertices
    /// </summary>
    /// <param name="face"></param>
    /// <returns></returns>
    private double GetMinZValue(Face face)
    {
        //so we cannot use vertices, so we can triangulate
        return face.Triangulate().Vertices.Min(x => x.Z);
    }

    /// <summary>
    /// Returns the slab editor for given host object
    /// </summary>
    /// <param name="hostObject"></param>
    /// <returns></returns>
    private SlabShapeEditor GetSlabEditor(HostObject hostObject)
    {
        switch (hostObject)
        {
            case Floor floor:
                return floor.GetSlabShapeEditor();
            case Toposolid toposolid:
                return toposolid.GetSlabShapeEditor();
        }
        return null;
    }
    private double GetToposolidZExtrusion(Toposolid toposolid)
    {
        // Returns 0 when the type is not a ToposolidType; otherwise it is level elevation plus the
        // thickness parameter minus the variable layer width.
        if (!(_doc.GetElement(toposolid.GetTypeId()) is ToposolidType toposolidType))
            return 0;
        var cs = toposolidType.GetCompoundStructure();
        var variableLayerIndex = cs.VariableLayerIndex;
        var thickness = cs.GetLayerWidth(variableLayerIndex);
        var baseLevelElevation = (_doc.GetElement(toposolid.LevelId) as Level)?.ProjectElevation ?? 0;
        var extrusionRelativeToOuterFace = toposolid.get_Parameter(BuiltInParameter.TOPOSOLID_THICKNESS)
            .AsDouble();
        return baseLevelElevation + extrusionRelativeToOuterFace - thickness;
    }

    /// <summary>
    /// Variable-layer types are measured by their bottom face Z, the others by lowest top Z minus
    /// the full compound width.
    /// </summary>
    private double GetThickness(HostObject hostObject, ElementId typeId)
    {
        return IsVariableTypeLayerToposolidType(typeId)
            ? GetBottomFaceZ(hostObject)
            : GetVariableLayerThickness(hostObject);
    }

    private bool IsVariableTypeLayerToposolidType(ElementId elementId)
    {
        var hostObjAttributes = _doc.GetElement(elementId) as HostObjAttributes;
        // Assumes the element is a HostObjAttributes; any other type throws here.
        return hostObjAttributes.GetCompoundStructure().VariableLayerIndex > -1;
    }

    private double GetVariableLayerThickness(HostObject hostObject)
    {
        var z = GetSingleValueOffsetZ(hostObject);
        var thickness = GetThickness(hostObject);
        return z - thickness;
    }
    private double GetThickness(HostObject hostObject)
    {
        if (!(_doc.GetElement(hostObject.GetTypeId()) is HostObjAttributes type))
            return 0;
        return type.GetCompoundStructure().GetWidth();
    }

    /// <summary>
    /// Z of the first triangulated vertex of the first bottom face
    /// </summary>
    /// <param name="hostObject"></param>
    /// <returns></returns>
    private double GetBottomFaceZ(HostObject hostObject)
    {
        var face = HostObjectUtils.GetBottomFaces(hostObject)
            .Select(hostObject.GetGeometryObjectFromReference)
            .OfType<Face>()
            .FirstOrDefault();
        // Returns 0 when there is no bottom face, which cannot be told apart from a real Z of 0.
        return face?.Triangulate(0).Vertices.FirstOrDefault()?.Z ?? 0;
    }

    private void SetDoc(Toposolid toposolid)
    {
        _doc = toposolid.Document;
    }
}
