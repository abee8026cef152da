using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace prjUE
{
    /// <summary>
    /// Reads the key from the binding's ConverterParameter; the bound value itself is never used.
    /// </summary>
    internal class MultiLangConverter : IValueConverter
    {
        /// <summary>
        /// Convierte el valor de la multilan en el del fichero Lang.json        
        /// </summary>
        /// <param name="value">Valor actual de la multilan</param>
        /// <param name="targetType">Tipo del atributo multilan</param>
        /// <param name="parameter">Parámetro del MultiLan</param>
        /// <param name="culture">Lenguaje actual de la aplicación</param>
        /// <returns>Traducción del multilan</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or non-string parameter yields empty text rather than an error.
            if (parameter is string resourceKey)
            {
                // Si la clave es una cadena con el caracter "|".
                if (resourceKey.Contains("|"))
                {
                    // Cortamos los valores de la cadena por el caracter indicado.
                    var values = resourceKey.Split('|').Select(x => x.Trim()).ToArray();

                    // Obtenemos los valores directos del multilan.
                    values = values.Select(x => MultiLangController.GetStringValueByVariableName(x)).ToArray();

                    // Devolvemos la concatenación con el separador |.
                    return String.Join(" | ", values);
                }
                // Si la clave es una cadena con el caracter "^". Titulos de pestañas
                else if (resourceKey.Contains("^"))
                {
                    // Obtenemos el multilan y lo devolvemos en capital
                    return MultiLangController.GetStringValueByVariableName(resourceKey.Split('^').First()).ToUpperInvariant();
                }
                else
                {
                    // Plain keys are passed through unchanged, without trimming.
                    return MultiLangController.GetStringValueByVariableName(resourceKey);
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Vuelta atras.
        /// </summary>
        /// <returns>Devuelve una cadena vacía.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; any write-back from the view receives empty text.
            return string.Empty;
        }
    }
}
