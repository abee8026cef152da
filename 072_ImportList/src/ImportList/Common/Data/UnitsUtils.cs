/*
 * Plain holder pairing a name with a UnitsName unit choice. A new instance starts with an empty
 * name and Millimeters until the properties are set.
 */
using clLengthUnit;

namespace ImportList.Common.Data
{
    /// <summary>
    /// UnitsUtils.
    /// </summary>
    public class UnitsUtils
    {
        /// <summary>
        /// UnitsUtils.
        /// </summary>
        public UnitsUtils()
        {
        }

        private string name = string.Empty;

        private UnitsName units = UnitsName.Millimeters;

        /// <summary>
        /// Name.
        /// </summary>
        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>
        /// Units.
        /// </summary>
        public UnitsName Units
        {
            get => units;
            set => units = value;
        }
    }
}
