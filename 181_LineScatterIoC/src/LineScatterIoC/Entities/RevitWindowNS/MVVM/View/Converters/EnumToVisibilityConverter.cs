using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace LineScatterIoC.Entities.RevitWindowNS.MVVM.View.Converters
{
    // ReSharper disable once InconsistentNaming
    /// <inheritdoc />
    /// <summary>
    ///     Converts a value to visible or a collapsed state.
    /// </summary>
    public class EnumToVisibilityConverter : IValueConverter
    {
        /// <summary>
        ///     Gets or sets a value indicating whether the converting process should be inverted, which is result states are
        ///     flipped.
        /// </summary>
        /// <value><c>true</c> if inverted; otherwise, <c>false</c>.</value>
        public bool Invert { get; set; } = false;

        /// <summary>
        ///     Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or parameter hides the element, even when Invert is set.
            if (value == null || parameter == null)
            {
                return Visibility.Collapsed;
            }

            // The parameter may list several names separated by colons; spaces are trimmed and
            // empty entries dropped, and matching is exact against value.ToString().
            bool flag = parameter.ToString().Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim())
                .Any(p => p == value.ToString());
            bool invert = Invert;
            if (invert)
            {
                flag = !flag;
            }

            // Hidden elements are Collapsed, not Hidden, so they take no layout space.
            return flag ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        ///     Обратное преобразование не поддерживается.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
