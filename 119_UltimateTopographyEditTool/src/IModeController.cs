/// <summary>
/// Sets or resets the main mode.
/// </summary>
internal interface IModeController
{
    void SetMode(UltimateTopographyEditTool.Common.EnumsNS.MainMode mode);
    void ResetMode();
}
