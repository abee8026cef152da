using Microsoft.Win32;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.RegistryManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on RegistryPathStore, its implementation.
/// </summary>
internal interface IStatusBar
{
    void ClearStatus();
    void ShowStatus();
    void ClearStatus(string path);
}
