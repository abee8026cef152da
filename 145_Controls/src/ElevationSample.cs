using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Tools;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Keeps a sample point, its position in the source sequence and a copy flattened to elevation 0
/// for plan comparisons.
/// </summary>
internal sealed class ElevationSample
{
    readonly XYZ point;
    readonly int index;
    readonly XYZ flatPoint;

    public ElevationSample(XYZ samplePoint, int sampleIndex)
    {
        point = samplePoint;
        index = sampleIndex;
        // Flattening keeps X and Y and sets Z to 0, so (3, 4, 12) becomes (3, 4, 0); two samples
        // with the same plan position then compare equal here.
        flatPoint = GeomUtils.SetElevation(samplePoint, 0);
    }
}
