namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using Autodesk.Revit.DB;
using System.Collections.Generic;

/// <summary>
/// Holds the document, the geometry list, the colorizer, the storage filter and the category id
/// needed to build a DirectShape element, plus the selection mode.
/// </summary>
internal sealed class ToposolidElementBuilder : ISelectionModeSetter
{
    private readonly Document _doc;
    private readonly IList<GeometryObject> _geometries;
    private bool _disposedValue;
    /// <summary>
    /// This field is not readonly because the DirectShape is set after construction rather than by
    /// the constructor.
    /// </summary>
    private DirectShape _directShape;
    private readonly IViewColorizer _viewColorizer;
    private readonly StorageFilterBase _storageFilter;
    private readonly ElementId _categoryId;
    private SelectionMode _selectionMode;
}
