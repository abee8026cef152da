using System.Windows;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.ConvertersNS; // the tool's BooleanConverter is 119's (the same two-value converter)

namespace InsertCivilData.Entities.Views.Misc.Converters;

/// <summary>
/// True maps to Visible, false to Collapsed, so hidden controls take no layout space.
/// </summary>
public class BooleanToVisibilityConverter : BooleanConverter<Visibility>
{
  public BooleanToVisibilityConverter()
    : base(Visibility.Visible, Visibility.Collapsed)
  {
  }
}
