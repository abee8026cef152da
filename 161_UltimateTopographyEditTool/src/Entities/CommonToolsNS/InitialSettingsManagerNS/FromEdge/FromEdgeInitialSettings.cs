/*
 * Holds the from-edge tool's starting options: a selection mode, two flags and a height offset,
 * fixed once through the constructor. GetDefault supplies the values used when a document has no
 * saved settings.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge;

internal class FromEdgeInitialSettings
{
    public double HeightOffset { get; }

    public bool IsChain { get; }

    public bool AreContoursInTopoSelectable { get; }

    public SurfaceFromEdgeSelectionMode SelectionMode { get; }

    /// <summary>
    /// The parameter order differs from the property order, with the contours flag before the chain
    /// flag; callers must pass arguments in this order.
    /// </summary>
    public FromEdgeInitialSettings(
        SurfaceFromEdgeSelectionMode selectionMode,
        bool areContoursInTopoSelectable,
        bool isChain,
        double heightOffset
    )
    {
        SelectionMode = selectionMode;
        IsChain = isChain;
        AreContoursInTopoSelectable = areContoursInTopoSelectable;
        HeightOffset = heightOffset;
    }

    public static FromEdgeInitialSettings GetDefault()
    {
        return new FromEdgeInitialSettings(SurfaceFromEdgeSelectionMode.DetailLines, true, true, 0);
    }
}
