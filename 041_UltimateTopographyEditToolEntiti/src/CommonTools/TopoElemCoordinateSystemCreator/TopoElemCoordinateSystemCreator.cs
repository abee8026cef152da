/*
 * Produces a coordinate system for a topography element, choosing the source by element type and
 * version. A Toposolid, accepted only when the version is 2024 or later or is not given, gets a
 * system built from its sketch curves and elevation by the sketch definer. A TopographySurface is
 * passed to the topography definer. A null element or any other type yields null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.Storages.CoordinateSystemStorage;
using UltimateTopographyEditTool.Entities.Storages.CoordinateSystemStorage.SketchCoordinationSystemDefiner;
using UltimateTopographyEditTool.Tools;
using ITopographyCoordinateSystemDefiner = UltimateTopographyEditTool.Entities.CommonTools.FinishTopoCreator.TopographyBySketchCutter.TopographyCoordinateSystemDefiner.ITopographyCoordinateSystemDefiner;

namespace UltimateTopographyEditTool.Entities.CommonTools.TopoElemCoordinateSystemCreator;

internal class TopoElemCoordinateSystemCreator : ITopoElemCoordinateSystemCreator
{
    private readonly ISketchCoordinationSystemDefiner _sketchCoordinationSystemDefiner;
    private readonly ITopographyCoordinateSystemDefiner _topographyCoordinateSystemDefiner;


    //---------------------------------------------------------------
    public TopoElemCoordinateSystemCreator(ISketchCoordinationSystemDefiner sketchCoordinationSystemDefiner,
        ITopographyCoordinateSystemDefiner topographyCoordinateSystemDefiner)
    {
        _sketchCoordinationSystemDefiner = sketchCoordinationSystemDefiner;
        _topographyCoordinateSystemDefiner = topographyCoordinateSystemDefiner;
    }


    /// <summary>
    /// The Toposolid test sits inside the version check. For a version below 2024, a Toposolid
    /// falls through to the TopographySurface test and returns null. For example, a Toposolid with
    /// version 2023 gives null, while the same element with 2024 or null uses its sketch.
    /// </summary>
    public ITopoElemCoordinateSystem? Create(Element element, int? version)
    {
        if (element == null)
            return null;
        if (IsVersion2024OrHigher(version))
        {
            if (IsToposolid(element))
                return CreateFromTopoSolid(element);
        }
        if (element is TopographySurface topographySurface)
            return CreateFromTopographySurface(topographySurface);
        return null;
    }


    //---------------------------------------------------------------
    private bool IsToposolid(Element element) =>
        element is Toposolid;

    /// <summary>
    /// Only a non-null value below 2024 returns false; null counts as 2024 or higher. For example,
    /// 2023 gives false, 2024 gives true and null gives true.
    /// </summary>
    private bool IsVersion2024OrHigher(int? version)
    {
        switch (version)
        {
            case { } version2 when version2 < 2024:
                return false;
            default:
                return true;
        }
    }

    //---------------------------------------------------------------
    private ITopoElemCoordinateSystem? CreateFromTopographySurface(TopographySurface topographySurface) =>
        _topographyCoordinateSystemDefiner.Get(topographySurface);

    private ITopoElemCoordinateSystem? CreateFromTopoSolid(Element element)
    {
        var toposolid = element as Toposolid;
        var elevation = GetToposolidElevation(toposolid);
        // The sketch is resolved from the toposolid's SketchId, and its curve elements are passed
        // to the sketch definer together with the computed elevation.
        var sketchCurveElements = GeomUtils.GetSketchCurveElements(element.Document.GetElement(toposolid.SketchId) as Sketch);
        return _sketchCoordinationSystemDefiner.Create(sketchCurveElements, elevation);
    }

    /// <summary>
    /// The elevation is the level's ProjectElevation plus a built-in parameter read as a double; a
    /// missing level or parameter adds 0. For example, a level at 10.0 with a value of 1.5 gives
    /// 11.5, and no level with 1.5 gives 1.5.
    /// </summary>
    private double GetToposolidElevation(Toposolid? toposolid)
    {
        Level level = toposolid.Document.GetElement(toposolid.LevelId) as Level;
        double levelElevation = level == null ? 0.0 : level.ProjectElevation;
        Parameter parameter = toposolid.get_Parameter((BuiltInParameter) -1001301L);
        double parameterOffset = parameter == null ? 0.0 : parameter.AsDouble();
        return levelElevation + parameterOffset;
    }
}
