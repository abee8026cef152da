/*
 * Reworks a Toposolid to match the TopoSolidSettings that elementEditor supplies. It records the
 * slab shape vertex positions into the settings, moves the solid to the target level and height
 * offset while cancelling the resulting shift, changes its type, and applies fws and fwt.
 * CleanToposolid2 sets the document field from the toposolid first, and the helpers rely on it.
 * Every step edits the model, so a Revit transaction must be open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToposolidEditor : IToposolidCleaner
{
    private const BuiltInParameter HeightOffsetParameter = (BuiltInParameter)(-1155255);
    private const BuiltInParameter LevelParameter = (BuiltInParameter)(-1001952);

    private readonly IElementEditor elementEditor;
    private readonly ISolidFactory solidFactory;
    private readonly IPointFactory pointFactory;
    private Document document;

    public ToposolidEditor(IElementEditor editor, ISolidFactory factory, IPointFactory points)
    {
        elementEditor = editor;
        solidFactory = factory;
        pointFactory = points;
    }

    public void CleanToposolid2(Toposolid toposolid)
    {
        if (toposolid is null)
        {
            return;
        }

        SetDocument(toposolid);

        TopoSolidSettings settings = GetSettings();

        IList<XYZ> vertices = GetVertexPositions(toposolid);

        // Vertex positions are captured before the level, offset or move change the geometry.
        settings.lvu(vertices);

        UpdateElevation(toposolid, settings);
        ChangeType(toposolid, settings);
        ApplyPhases(settings, toposolid);
    }

    /// <summary>
    /// Hands the toposolid to the settings' fwu without setting the document field.
    /// </summary>
    public void CleanToposolid(Toposolid toposolid) => GetSettings().fwu(toposolid);

    private void SetDocument(Toposolid toposolid)
    {
        document = toposolid.Document;
    }

    private void ApplyPhases(TopoSolidSettings settings, Toposolid toposolid)
    {
        settings.fws(toposolid);

        settings.fwt(toposolid);
    }

    private void ChangeType(Toposolid toposolid, TopoSolidSettings settings)
    {
        toposolid.ChangeTypeId(settings.GetTypeId2());
    }

    private TopoSolidSettings GetSettings() => elementEditor.__n1d221393e0b62683cbaf4005();

    private void UpdateElevation(Toposolid toposolid, TopoSolidSettings settings)
    {
        ApplyElevation(toposolid, settings);
    }

    /// <summary>
    /// Changing the level and offset raises the solid's reference height by totalDelta, and the
    /// final move by -totalDelta cancels that. Example: level elevation 0 to 10 and offset 2 to 5
    /// give 10 + 3 = 13, then a move of -13.
    /// </summary>
    private void ApplyElevation(Toposolid toposolid, TopoSolidSettings settings)
    {
        double levelDelta = GetLevelDelta(toposolid, settings);
        double currentOffset = GetHeightOffset(toposolid);
        double baseOffset = settings.BaseOffset();

        double offsetDelta = baseOffset - currentOffset;

        double totalDelta = levelDelta + offsetDelta;

        SetLevel(toposolid, settings.GetLevelId());
        SetHeightOffset(toposolid, baseOffset);
        Move(toposolid, -totalDelta);

        document.Regenerate();
    }

    /// <summary>
    /// Nothing moves when CreateSolid returns something other than a ToposolidSlabEditor.
    /// </summary>
    private void Move(Toposolid toposolid, double offset)
    {
        (solidFactory.CreateSolid(document, toposolid, false) as ToposolidSlabEditor)?.AdjustElevation(offset);
    }

    private double GetLevelDelta(Toposolid toposolid, TopoSolidSettings settings)
    {
        ElementId targetLevelId = settings.GetLevelId();
        ElementId currentLevelId = GetLevelId(toposolid);

        if (targetLevelId.Equals(currentLevelId))
        {
            return 0;
        }

        // A level id that isn't a Level in the document counts as elevation 0 through
        // GetLevelElevation.
        double targetElevation = GetLevelElevation(targetLevelId);
        double currentElevation = GetLevelElevation(currentLevelId);

        return targetElevation - currentElevation;
    }

    private double GetHeightOffset(Toposolid toposolid)
    {
        // A missing parameter reads as an offset of 0.
        return toposolid.get_Parameter(HeightOffsetParameter)?.AsDouble() ?? 0;
    }

    private void SetHeightOffset(Toposolid toposolid, double offset)
    {
        // A change smaller than 1e-5 is skipped, avoiding a needless Set and regeneration.
        if (Math.Abs(toposolid.get_Parameter(HeightOffsetParameter).AsDouble() - offset) < 1e-5) return;

        toposolid.get_Parameter(HeightOffsetParameter).Set(offset);

        document.Regenerate();
    }

    private void SetLevel(Toposolid toposolid, ElementId levelId)
    {
        // An unchanged level is left alone, so no regeneration runs.
        if (toposolid.get_Parameter(LevelParameter).AsElementId().Equals(levelId)) return;

        toposolid.get_Parameter(LevelParameter).Set(levelId);

        document.Regenerate();
    }

    private double GetLevelElevation(ElementId levelId)
    {
        return (document.GetElement(levelId) as Level)?.ProjectElevation ?? 0;
    }

    private ElementId GetLevelId(Toposolid toposolid)
    {
        return toposolid.get_Parameter(LevelParameter).AsElementId();
    }

    private IList<XYZ> GetVertexPositions(Toposolid toposolid)
    {
        using (SlabShapeEditor editor = toposolid.GetSlabShapeEditor())
        {
            // The shape editor is enabled and the document regenerated when needed, so that
            // SlabShapeVertices can be read; the using block disposes the editor afterwards.
            if (!editor.IsEnabled)
            {
                editor.Enable();
                document.Regenerate();
            }

            return editor.SlabShapeVertices.Cast<SlabShapeVertex>().Select(n => n.Position).ToList();
        }
    }
}
