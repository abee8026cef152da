/*
 * Maps true to Visible and every other value to Collapsed.
 */
using System.Windows;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.ConvertersNS
{
    public class BooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        public BooleanToVisibilityConverter() : base(Visibility.Visible, Visibility.Collapsed) { }
    }
}
