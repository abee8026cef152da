using System;
using System.Globalization;
using System.Windows.Data;

namespace AssemblyContentParameterSettings.AssemblyContentParameterWPF.Converter
{
    /// <summary>
    /// This is a simple converter that takes a boolean Isloaded instruction
    /// and returns a string that based on the separator for parameters in FOP.
    /// </summary>
    public class BoolToStringConverter : IValueConverter
    {
        /// <summary>
        /// Property that allows to extend the 
        /// delimeter that is used to inject parameters into FOP
        /// Data type: Char
        /// </summary>
        private char separator = ';';
        /// <summary>
        /// This is a simple constructor that is left empty
        /// </summary>
        public BoolToStringConverter()
        { }
        /// <summary>
        /// This is a public property that allows to extend the 
        /// delimeter that is used to inject parameters into FOP
        /// </summary> 
        public char Separator
        {
            // Nothing in Convert or ConvertBack reads this value.
            get { return this.separator; }
            set { this.separator = value; }
        }
        /// <summary>
        /// Converts a boolean value into the semicolon separator
        /// when true, or into an empty string when false
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string ret;
            // The separator property is not read here; true always yields a semicolon, whatever
            // Separator holds.
            var valueToSet = ";";

            // The cast throws for null or any value that is not a bool, so the bound property must
            // never be null.
            var castedBoolInstructionValue = (bool)value;
            if (castedBoolInstructionValue == true)
            {
                ret = valueToSet;
            }
            else
            {
                // False maps to an empty string, so the converted text is either ";" or nothing.
                ret = String.Empty;
            }

            return ret;
        }
        /// <summary>
        /// This is a simple method to convert the separator in between lines to boolean value
        /// help read data in the widnow
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a string exactly equal to ";" round-trips to true; spaces, other text or an
            // empty string all give false.
            var valueToSet = ';';
            // A non-string value makes this cast throw; null passes the cast and returns false.
            var castedOutput = (string)value;
            object ret;
            if (castedOutput == valueToSet.ToString())
            {
                ret = (object)true;
            }
            else
            {
                ret = (object)false;
            }

            return ret;
        }
    }
}
