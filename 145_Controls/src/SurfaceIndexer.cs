/*
 * Indexes faces in an R-tree for lookup and keeps two fixed probe tables. The first holds nine
 * planar directions: zero, four axis and four diagonal vectors in XY. The second holds five
 * ascending tolerances from 0 to 0.03. Disposing drops the face tree reference.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SurfaceIndexer : IFaceAnalyzer, IDisposable
{
    private readonly ISegmentEditor segmentEditor;
    private readonly IRTreeIndexer rTreeIndexer;
    private double tolerance;
    private double offset;
    private RTree.RTree<Face> faceTree;
    /// <summary>
    /// Diagonals are normalized, so every nonzero entry has length 1; the zero entry comes first.
    /// </summary>
    private IList<XYZ> directions = new List<XYZ>()
    {
        XYZ.Zero,
        XYZ.BasisX,
        XYZ.BasisX.Negate(),
        XYZ.BasisY,
        XYZ.BasisY.Negate(),
        new XYZ(1d, 1d, 0d).Normalize(),
        new XYZ(-1d, 1d, 0d).Normalize(),
        new XYZ(-1d, -1d, 0d).Normalize(),
        new XYZ(1d, -1d, 0d).Normalize()
    };
    private IList<double> tolerances = new List<double>() { 0d, 0.001, 0.005, 0.01, 0.03 };

    public SurfaceIndexer(ISegmentEditor segmentEditor, IRTreeIndexer rTreeIndexer)
    {
        this.segmentEditor = segmentEditor;
        this.rTreeIndexer = rTreeIndexer;
    }

    public void Dispose()
    {
        faceTree = null;
    }
}
