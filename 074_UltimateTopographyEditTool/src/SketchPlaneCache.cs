using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class SketchPlaneCache : IViewProcessor
{
    /// <summary>
    /// Topography point editor and document are kept for plane lookups in the rest of the class.
    /// </summary>
    private readonly ITopoPointEditor _topoPointEditor;
    private Document _doc;
    /// <summary>
    /// Sketch planes are cached per element id.
    /// </summary>
    private Dictionary<ElementId, SketchPlane> _sketchPlanes;

    public SketchPlaneCache(ITopoPointEditor iTopoPointEditor)
    {
        _topoPointEditor = iTopoPointEditor;
    }//--------------------------------------------------------------------------
}
