using Autodesk.Revit.DB;
using System.Collections.Generic;

/// <summary>
/// Caches bounding boxes of terrain elements keyed by element id.
/// </summary>
internal sealed class BoundingBoxCache : BoundingBoxHandlerBase
{       
    private Document _Doc;
    private Dictionary<ElementId, BoundingBoxXYZ> _TopoBoundingBoxCollection;
}
