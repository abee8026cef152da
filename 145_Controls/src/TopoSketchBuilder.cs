/*
 * Holds eight collaborators passed in through the constructor, each kept in a readonly field so it
 * cannot be replaced later. It also has a mutable Document field that the constructor leaves null.
 * The type is exposed through ISurfaceElementFactory.
 */
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoSketchBuilder : ISurfaceElementFactory
{
    private readonly ITopographyEditor topographyEditor;
    private readonly IElementCurveGenerator elementCurveGenerator;
    private readonly ISketchEditor sketchEditor;
    private readonly ITopographyConverter topographyConverter;
    private readonly BorderCollector borderCollector;
    private readonly IGeometryBuffer geometryBuffer;
    private readonly ITopographyBinder topographyBinder;
    private readonly IPointSampler pointSampler;
    /// <summary>
    /// Not set by the constructor, so it stays null until something assigns it.
    /// </summary>
    private Document document;

    /// <summary>
    /// Arguments are stored exactly as given, without null checks, so a null collaborator only
    /// fails when it is used.
    /// </summary>
    public TopoSketchBuilder(ITopographyEditor topographyEditor, IElementCurveGenerator elementCurveGenerator, ISketchEditor sketchEditor,
        ITopographyConverter topographyConverter, BorderCollector borderCollector, IGeometryBuffer geometryBuffer,
        ITopographyBinder topographyBinder, IPointSampler pointSampler)
    {
        this.topographyEditor = topographyEditor;
        this.elementCurveGenerator = elementCurveGenerator;
        this.sketchEditor = sketchEditor;
        this.topographyConverter = topographyConverter;
        this.borderCollector = borderCollector;
        this.geometryBuffer = geometryBuffer;
        this.topographyBinder = topographyBinder;
        this.pointSampler = pointSampler;
    }
}
