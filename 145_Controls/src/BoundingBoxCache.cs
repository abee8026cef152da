using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Caches bounding boxes of terrain elements keyed by element id.
/// </summary>
internal sealed class BoundingBoxCache : BoundingBoxHandlerBase
{       
    private Document _Doc;
    private Dictionary<ElementId, BoundingBoxXYZ> _TopoBoundingBoxCollection;
}
