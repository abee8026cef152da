/*
 * Shifts a toposolid vertically by adding delta to its height offset parameter, then resets each
 * shape vertex offset from the vertex position, the opposite delta and the new base level. A null
 * source or a delta under 1e-05 in magnitude does nothing. SetType must run first, because it
 * regenerates and GetBaseLevel then reads the updated offset. _doc is taken from the source on
 * each call, before any helper uses it.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class ElevationShifter : IElevationShifter
{
    private const BuiltInParameter HeightOffsetParameter = (BuiltInParameter)(-1155255);

    private Document _doc;
    public void UpdateShiftedOpenings(Toposolid source, double delta)
    {
        if (source == null)
            return;
        if (Math.Abs(delta) < 1e-05)
            return;
        _doc = source.Document;
        SetType(source, delta);
        ShiftOpeningEdges(source, -delta);
    }
     
    private void ShiftOpeningEdges(Toposolid toposolid, double delta)
    {
        double baselineLevel = GetBaseLevel(toposolid);
        using (SlabShapeEditor slabShapeEditor = toposolid.GetSlabShapeEditor())
        {
            EnableSlabShapeEditor(slabShapeEditor);
            var vertexes = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList();

            for (int i = 0; i < vertexes.Count; i++)
            {
                SlabShapeVertex vertex = vertexes[i];
                // Example: Z 12, delta -0.5 and base level 10 give an offset of 1.5; a missing
                // level or parameter counts as 0 in the base level.
                slabShapeEditor.ModifySubElement(vertex, vertex.Position.Z + delta - baselineLevel);
            }
        }
    }

    private void EnableSlabShapeEditor(SlabShapeEditor slabShapeEditor)
    {
        if (slabShapeEditor.IsEnabled)
            return;
        slabShapeEditor.Enable();
        _doc.Regenerate();
    }

    private double GetBaseLevel(Toposolid toposolid)
    {
        Level level = _doc.GetElement(toposolid.LevelId) as Level;
        double levelElevation = level?.ProjectElevation ?? 0;
        double offset =  toposolid.get_Parameter(HeightOffsetParameter)?.AsDouble() ?? 0;
        return levelElevation + offset;
    }
  
    private void SetType(Toposolid source, double delta)
    {
        double elevationFromLevel = source.get_Parameter(HeightOffsetParameter)?.AsDouble() ?? 0;
        double elevation = elevationFromLevel + delta;
        source.get_Parameter(HeightOffsetParameter)?.Set(elevation);
        _doc.Regenerate();
    }
}
