/*
 * Immutable holder for the edge-based tool's starting options, filled either from stored document
 * data or from GetDefault. All four values are set once in the constructor and are only read
 * afterwards.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge;

internal class FromEdgeInitialSettings
{
    public FromEdgeInitialSettings(
        SurfaceFromEdgeSelectionMode selectionMode
        , bool areContoursInTopoSelectable
        , bool isChain
        , double heightOffset)
    {
        SelectionMode = selectionMode;
        HeightOffset = heightOffset;
        IsChain = isChain;
        AreContoursInTopoSelectable = areContoursInTopoSelectable;
    }

    public double HeightOffset { get; }

    public bool IsChain { get; }

    public bool AreContoursInTopoSelectable { get; }

    public SurfaceFromEdgeSelectionMode SelectionMode { get; }

    /// <summary>
    /// Fallback used when a document holds no stored settings: selection disabled, both flags off
    /// and an offset of 0.01.
    /// </summary>
    public static FromEdgeInitialSettings GetDefault()
    {
        return new FromEdgeInitialSettings(
            SurfaceFromEdgeSelectionMode.Disabled
            , false
            , false
            , 0.01);
    }
}
