/*
 * Immutable pair of face-tool starting options, an added elevation and a mode. GetDefault gives
 * 0.01 with the mode disabled, for use when nothing is stored.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace;

internal class FromFaceInitialSettings
{
    public FromFaceInitialSettings(
        double addElevation
        , AddFaceMode mode)
    {
        AddElevation = addElevation;
        Mode = mode;
    }

    public double AddElevation { get; }
    public AddFaceMode Mode { get; }

    public static FromFaceInitialSettings GetDefault()
    {
        return new FromFaceInitialSettings(0.01, AddFaceMode.Disabled);
    }
}
