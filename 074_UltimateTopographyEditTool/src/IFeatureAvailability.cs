using Microsoft.Win32;
using System.Globalization;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on LicenseChecker, its implementation.
/// </summary>
internal interface IFeatureAvailability
{
}
