namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;

/// <inheritdoc />
internal sealed class SlabShapeBuilder : ITopoSolidEditor
{
    #region Fields

    private readonly ISpatialIndexFactory _spatialIndexFactory;
    private SlabShapeEditor? _shapeEditor;
    private Document? _doc;
    /// <summary>
    /// Base elevation and tolerance are set per toposolid before the slab shape points are edited.
    /// </summary>
    private double _baseElevation;
    /// <summary>
    /// The toposolid whose slab shape editor is used.
    /// </summary>
    private Toposolid? _toposolid;
    private double _tolerance;

    #endregion

    #region Constructors

    /// <inheritdoc />
    public SlabShapeBuilder(ISpatialIndexFactory spatialIndexFactory)
    {
        _spatialIndexFactory = spatialIndexFactory;
    }

    #endregion
}
