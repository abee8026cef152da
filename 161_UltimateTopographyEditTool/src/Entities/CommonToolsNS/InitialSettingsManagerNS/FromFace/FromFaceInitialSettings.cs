/*
 * Holds the from-face tool's starting options, an added elevation and an AddFaceMode, fixed
 * through the constructor. GetDefault gives zero elevation with FlatToEdge mode.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace;

internal class FromFaceInitialSettings
{
    public double AddElevation { get; }

    public AddFaceMode Mode { get; }

    public FromFaceInitialSettings(double addElevation, AddFaceMode mode)
    {
        AddElevation = addElevation;
        Mode = mode;
    }

    public static FromFaceInitialSettings GetDefault()
    {
        return new FromFaceInitialSettings(0, AddFaceMode.FlatToEdge);
    }
}
