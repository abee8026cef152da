using KeyInterception;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on KeyInterceptionToggle, its implementation.
/// </summary>
internal interface IOverlayController
{
    void HideOverlay();
}
