using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
using FaceSelectionMode = UltimateTopographyEditTool.Common.EnumsNS.AddFaceMode; // FaceSelectionMode is 161's AddFaceMode under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// This is an immutable pair of an elevation offset and a face selection mode.
/// </summary>
internal sealed class PlacementOptions
{
    readonly double _addElevation;
    private readonly FaceSelectionMode _addElevationToFace;

    public PlacementOptions(double addElevation, FaceSelectionMode addElevationToFace)
    {
        _addElevation = addElevation;
        _addElevationToFace = addElevationToFace;
    }

    public double AddElevation => _addElevation;

    public FaceSelectionMode GetFace()
    {
        return _addElevationToFace;
    }

    /// <summary>
    /// The default adds no elevation and applies to the whole face.
    /// </summary>
    public static PlacementOptions CreateDefault()
    {
        return new PlacementOptions(0, FaceSelectionMode.WholeFace);
    }
}
