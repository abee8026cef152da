using System.Collections.Generic;
using Autodesk.Revit.DB;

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
