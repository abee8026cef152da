// Stand-in for WPF's PresentationFramework under Mono: groups a view's items by the value of one of their properties.
using System.ComponentModel;
using System.Globalization;

namespace System.Windows.Data
{
    public class PropertyGroupDescription : GroupDescription
    {
        public PropertyGroupDescription(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }

        /// <summary>The item's value of the property; null when the item has no such property.</summary>
        public override object GroupNameFromItem(object item, int level, CultureInfo culture) =>
            item?.GetType().GetProperty(PropertyName ?? string.Empty)?.GetValue(item);
    }
}
