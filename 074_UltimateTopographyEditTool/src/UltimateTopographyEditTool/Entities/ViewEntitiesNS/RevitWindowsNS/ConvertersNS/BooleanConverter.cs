/*
 * Generic WPF converter that maps a bool onto one of two values of type T. Subclasses choose the
 * pair through the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.ConvertersNS
{
    public class BooleanConverter<T> : IValueConverter
    {
        public BooleanConverter(T trueValue, T falseValue)
        {
            this.True = trueValue;
            this.False = falseValue;
        }

        public T True { get; set; }
        public T False { get; set; }

        /// <summary>
        /// Only a boxed true gives True; false, null or any non-bool gives False.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && ((bool)value) ? this.True : this.False;
        }

        /// <summary>
        /// Returns true only when the value is a T equal to True. Any other value, including False,
        /// gives false.
        /// </summary>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is T) && EqualityComparer<T>.Default.Equals((T)value, this.True);
        }
    }
}
