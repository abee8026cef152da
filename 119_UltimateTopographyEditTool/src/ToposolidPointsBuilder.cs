/*
 * Turns a builder's working curves into points on its faces. The curves are tessellated, the face
 * calculator gives an elevation for each point, and only points with an elevation are kept, with
 * their Z replaced by it. Arcs add points only when the display style's tessellation level is 1.
 * With no faces, or no points from the curves, the result is an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ToposolidPointsBuilder : IPointsOfSketch
{
    private readonly IElementEditor myElementEditor;
    private readonly IFaceCalculator myFaceCalculator;

    /// <summary>
    /// Read again from the display style on each GetPointsOf call and used only for arcs.
    /// </summary>
    private int myTessellationLevel;

    public ToposolidPointsBuilder(IElementEditor elementEditor, IFaceCalculator faceCalculator)
    {
        myElementEditor = elementEditor;
        myFaceCalculator = faceCalculator;
    }

    public IList<XYZ> GetPointsOf(TopographyBuilder topographyBuilder)
    {
        if (!topographyBuilder.GetFaces().Any())
        {
            return new List<XYZ>();
        }

        myTessellationLevel = myElementEditor.GetDisplayStyle().GetTessellationLevel();

        IList<XYZ> xyzs = GetXYZsFromEdgeCurves(topographyBuilder.GetWorkingCurves());

        if (!xyzs.Any())
        {
            return new List<XYZ>();
        }

        // The elevations are matched to the points by index; for example, [1.0, null, 2.5] keeps
        // the first and third points with Z set to 1.0 and 2.5.
        IList<double?> elevations = myFaceCalculator.CheckFaces(xyzs, topographyBuilder.GetFaces());

        return xyzs
            .Select((xyz, index) => elevations[index].HasValue ? new XYZ(xyz.X, xyz.Y, elevations[index].Value) : null)
            .Where(xyz => xyz != null)
            .ToList();
    }

    private IList<XYZ> GetXYZsFromEdgeCurves(IList<Curve> curves)
    {
        return curves.SelectMany(GetXYZsFromEdgeCurve).ToList();
    }

    private IEnumerable<XYZ> GetXYZsFromEdgeCurve(Curve curve)
    {
        if (!(curve is Arc arc))
        {
            return curve.Tessellate();
        }

        return GetXYZsFromArc(arc);
    }

    private IEnumerable<XYZ> GetXYZsFromArc(Arc arc)
    {
        // At any tessellation level other than 1, an arc adds no points, while other curves are
        // always tessellated.
        if (myTessellationLevel != 1)
        {
            return new List<XYZ>();
        }

        return arc.Tessellate();
    }
}
