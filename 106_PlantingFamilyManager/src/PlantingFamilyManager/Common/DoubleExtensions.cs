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
    }
}
