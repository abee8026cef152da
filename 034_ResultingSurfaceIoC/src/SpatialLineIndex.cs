namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using ResultingSurfaceIoC.Entities.LineNS;

/// <inheritdoc />
internal sealed partial class SpatialLineIndex
{
    #region Fields

    private readonly IList<IRevitLine> _lines;
    private readonly SpatialIndexHelper _indexHelper;
    private readonly RTree.Rectangle _bounds;
    private RTree.RTree<IRevitLine>? _tree;

    #endregion

    #region Constructors

    /// <inheritdoc />
    public SpatialLineIndex(IList<IRevitLine> lines)
    {
        // Lines are prepared first, because both the helper and the bounds are computed from the
        // prepared list.
        _lines = PrepareLines(lines);
        _indexHelper = CreateIndexHelper();
        // Bounds cover all prepared lines and size the tree, which is built later and is null
        // until then.
        _bounds = CalculateBounds();
    }

    #endregion
}
