using Autodesk.Revit.UI;
using Converters;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on ConfirmationPrompt, its implementation.
/// </summary>
internal interface IEditFilter
{
}
