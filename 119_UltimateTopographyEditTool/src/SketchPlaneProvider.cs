using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SketchPlaneProvider : IViewHandler
{
    private readonly IProfileEditor profileEditor;
    private Document document;
    /// <summary>
    /// Sketch planes are kept per ElementId.
    /// </summary>
    private Dictionary<ElementId, SketchPlane> sketchPlanes;

    public SketchPlaneProvider(IProfileEditor editor) => profileEditor = editor;
}
