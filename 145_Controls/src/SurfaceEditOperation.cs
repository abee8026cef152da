using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Also implements the point transformer contract.
/// </summary>
internal sealed class SurfaceEditOperation: IPointTransformer
{
    private readonly Transform rotation;

    /// <summary>
    /// The one field not readonly, so it may be reassigned after construction.
    /// </summary>
    private   Transform scale = null;

    private readonly ISurfaceProvider accessor;

    private readonly Document doc;

    /// <summary>
    /// Three fields share one type.
    /// </summary>
    private readonly CurveSampleLocator settings;

    private readonly CurveSampleLocator ranges;

    private readonly CurveSampleLocator storage;
}
