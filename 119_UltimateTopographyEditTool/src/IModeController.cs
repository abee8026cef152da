namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Sets or resets the main mode.
/// </summary>
internal interface IModeController
{
    void SetMode(UltimateTopographyEditTool.Common.EnumsNS.MainMode mode);
    void ResetMode();
}
