using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace LineScatterIoC.Entities.RevitWindowNS.MVVM.View.Converters
{
    /// <inheritdoc />
    /// <summary>
    ///     Преобразует значение boolean в Enum и наоборот, когда он
    ///     используется с привязкой переключателя.
    /// </summary>
    public class EnumBooleanConverter : IValueConverter
    {
        public bool Invert { get; set; } = false;


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or parameter returns false, so the toggle shows unchecked.
            if (value == null
                || parameter == null)
            {
                return false;
            }

            // The parameter may list several names separated by colons, such as "A:B"; matching is
            // exact and case-sensitive against value.ToString().
            bool flag = parameter.ToString().Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim())
                .Any(p => p == value.ToString());
            bool invert = Invert;
            // Invert flips the result, so the button is checked when the value matches none of the
            // names.
            if (invert)
            {
                flag = !flag;
            }

            return flag;
        }

        /// <summary>
        ///     ConvertBack не используется.
        /// </summary>
        /// <param name="value">The target data being passed to the source.</param>
        /// <param name="targetType">
        ///     Тип BindingSource свойства. (The view model's property)
        ///     May not be a <see langword="bool" />.
        /// </param>
        /// <param name="parameter">
        ///     Пользовательские данные, передаваемые конвертеру.
        ///     Метод ConvertBack не используется.
        /// </param>
        /// <param name="culture">
        ///     Язык и форматы региона. Метод ConvertBack не используется.
        /// </param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
