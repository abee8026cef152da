/*
 * Combines triangles around hard surfaces. Triangles not marked pared pass through unchanged.
 * Pared ones are refined against vertical walls raised along the hard surfaces' lines, then
 * filtered against the hard surfaces' own pared triangles. Stitch stores the document in a field
 * first, because the resolver and refiner calls made through the helpers read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TriangleMerger(
    ITriangleRefiner2 triangleRefiner,
    TriangleFilter2 trianglesDifferencer,
    ILineResolver lineResolver) : ITriangleStitcher
{
    private Document doc;

    #region Public Methods

    public IList<ITriangle> Stitch(Document doc, IList<ITriangle> allTriangles, IList<HostedTriangleSet> hardSurfaces, SurfaceSelection selection, List<ITriangle> hardSurfacesParedTriangles)
    {
        // An empty input returns early, which also keeps Min and Max in GetHeightBorders from
        // running over no points.
        if(!allTriangles.Any())
        {
            return [];
        }

        SetDoc(doc);

        var allNotPared = allTriangles.Where(x => !x.IsPared).ToList();
        // Except compares by equality and yields distinct items, so repeated pared triangles
        // appear once.
        var allPared = allTriangles.Except(allNotPared).ToList();
        
        var allHardSurfaceLines = GetAllHardLinesFromSurface(hardSurfaces, selection);
        
        // With no resolved EnvLine there is nothing to refine against, so the input is returned as
        // is, pared triangles included.
        if(!allHardSurfaceLines.Any())
        {
            return allTriangles;
        }
        var allVerticalHardBorders = GetAllVerticalBorders(allHardSurfaceLines, allTriangles);
        var softTriangles = GetAllSoftTriangles(allPared, allVerticalHardBorders);

        // In this second pass the refined set goes through the filter against the hard surfaces'
        // own pared triangles.
        softTriangles = GetAllSoftTriangles(softTriangles, hardSurfacesParedTriangles);

        return allNotPared.Concat(softTriangles).ToList();
    }

    #endregion

    #region private methods

    private IList<EnvLine> GetAllHardLinesFromSurface(IList<HostedTriangleSet> hardSurfaces, SurfaceSelection selection)
    {
        return lineResolver.ResolveLines(doc, hardSurfaces, selection).OfType<EnvLine>().ToList();
    }

    private IList<ITriangle> GetAllSoftTriangles(IList<ITriangle> allTriangles, IList<ITriangle> hardSurfacesParedTriangles)
    {
        return trianglesDifferencer.SelectTrianglesAgainst(allTriangles, hardSurfacesParedTriangles);
    }

    private IList<ITriangle> GetAllSoftTriangles(IList<ITriangle> allTriangles, IList<IVerticalBorder> verticalHardBorders)
    {
        return triangleRefiner.Refine(doc, allTriangles, verticalHardBorders);
    }

    private IList<IVerticalBorder> GetAllVerticalBorders(IList<EnvLine> lines, IList<ITriangle> allTriangles)
    {
        // Heights come from every triangle, not only pared ones, so each wall spans the whole
        // mesh's vertical range.
        var borderHeight = GetHeightBorders(allTriangles);
        return lines.Select(x => GetVerticalBorder(x, borderHeight.MinZ, borderHeight.MaxZ)).ToList();
    }

    private (double MinZ, double MaxZ) GetHeightBorders(IList<ITriangle> allTriangles)
    {
        var allPoints = allTriangles.SelectMany(x => x.Points).ToList();
        var minZ = allPoints.Min(x => x.Z);
        var maxZ = allPoints.Max(x => x.Z);

        return new ValueTuple<double, double>(minZ, maxZ);
    }

    private IVerticalBorder GetVerticalBorder(EnvLine line, double borderZBottom, double borderZTop)
    {
        // Both endpoints are placed at the bottom height, then at the top height in reverse order,
        // giving a loop. For a line from (0,0) to (10,0) with heights 2 to 5, the points run
        // (0,0,2), (10,0,2), (10,0,5), (0,0,5).
        var lowerPoints = Enumerable.Range(0, 2).Select(line.GetEndPoint).ToList();
        var platform = new GeometryHelpers();

        var bottom = lowerPoints.Select(x => platform.CreateInZ(x, borderZBottom)).ToList();
        var top =  lowerPoints.Select(x => platform.CreateInZ(x, borderZTop)).Reverse().ToList();
        
        return new VerticalBorder(bottom.Concat(top).ToList());
    }

    private void SetDoc(Document doc)
    {
        this.doc = doc;
    }

    #endregion

}
