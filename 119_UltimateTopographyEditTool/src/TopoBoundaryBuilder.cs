/*
 * Chooses how to read a topography element's boundary data from its type and the Revit version.
 * For a Toposolid on version 2024 or later, it gathers the curves of the element's sketch and
 * passes them, with the toposolid's base height, to the toposolid factory. For a
 * TopographySurface, it hands the element to the surface data factory. Any other element, or null,
 * yields null.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;
using TopographySurface = Autodesk.Revit.DB.Architecture.TopographySurface;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoBoundaryBuilder : IParameterReader
{
    private readonly IToposolidFactory toposolidFactory;
    private readonly ISurfaceDataFactory surfaceDataFactory;

    public TopoBoundaryBuilder(
        IToposolidFactory toposolidFactory,
        ISurfaceDataFactory surfaceDataFactory)
    {
        this.toposolidFactory = toposolidFactory;
        this.surfaceDataFactory = surfaceDataFactory;
    }

    public IPointTransformer2 __nea97ea0a3d555e6d3739fcce(Element element, int? revitVersion)
    {
        if (element is null)
        {
            return null;
        }

        // A Toposolid with a version below 2024, or with no version, fails this test; since it is
        // not a TopographySurface either, it ends at the final null.
        if (RevitVersionIsHigher(revitVersion)
            && ElementIsToposolid(element))
        {
            return ChooseCurveElements(element);
        }

        if (element is TopographySurface topographySurface)
        {
            return ChooseCurveElements(topographySurface);
        }

        return null;
    }
    
    private bool ElementIsToposolid(Element element)
    {
        return element is Toposolid;
    }
    
    private bool RevitVersionIsHigher(int? revitVersionNumber)
    {
        if (revitVersionNumber is null)
        {
            return false;
        }
        
        return revitVersionNumber >= 2024;
    }

    private IPointTransformer2 ChooseCurveElements(TopographySurface topographySurface)
    {
        return surfaceDataFactory
            .CreateSurfaceData(topographySurface);
    }

    /// <summary>
    /// The caller has already checked the type, so the as-cast yields a Toposolid here.
    /// </summary>
    private IPointTransformer2 ChooseCurveElements(Element element)
    {
        var toposolid = element as Toposolid;
        var levelZ = FetchLevelZ(toposolid);
        var curveElements = GeomUtils.GetSketchCurveElements(
            toposolid.Document.GetElement(toposolid.SketchId) as Sketch);
        return toposolidFactory.CreateToposolid(curveElements, levelZ);
    }

    private double FetchLevelZ(Toposolid toposolid)
    {
        var level = toposolid
            .Document
            .GetElement(toposolid.LevelId) as Level;
        // The height is the level's project elevation plus the height offset parameter, each taken
        // as 0 when missing. For example, a level at 10 with an offset of 2.5 gives 12.5.
        var levelZ = level is null ? 0 : level.ProjectElevation;
        var parameter = toposolid.get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTOFFSET_PARAM);
        var paramValue = parameter?.AsDouble() ?? 0;
        return levelZ + paramValue;
    }
}
