namespace PlantingFamilyManager.Common
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// If min is greater than max, a value below min returns min.
        /// </summary>
        public static double Clamp(this double value, double min, double max)
        {
            return (value < min) ? min : (value > max) ? max : value;
        }

        /// <summary>Whether the text reads as a number (as double.Parse reads it).</summary>
        public static bool IsDouble(this string text) => double.TryParse(text, out _);
    }
}
