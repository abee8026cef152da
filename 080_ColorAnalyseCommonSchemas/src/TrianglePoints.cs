/*
 * Represents one triangle as a list of points plus an area scaled by an export factor. Each
 * constructor fills the points first and only then calls SetAreaWithScaleFactor.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Misc.ExstensionsNS;

internal sealed partial class TrianglePoints
{
    private readonly IList<XYZ> _pointsArr;
    private double _area;

    public TrianglePoints(IList<XYZ> pointsArr, double exportingAreaScaleFactor)
    {
        _pointsArr = pointsArr;
        SetAreaWithScaleFactor(exportingAreaScaleFactor);
    }

    public TrianglePoints(MeshTriangle meshTriangle, double exportingAreaScaleFactor)
    {
        // Copies vertices 0, 1 and 2 of the mesh triangle into a new list.
        _pointsArr = Enumerable.Range(0, 3).Select(i => meshTriangle.get_Vertex(i)).ToList();
        SetAreaWithScaleFactor(exportingAreaScaleFactor);
    }
}
