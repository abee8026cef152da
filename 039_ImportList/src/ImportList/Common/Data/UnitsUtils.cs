/*
 * Holds a display name paired with a length unit, starting as an empty name and feet. The backing
 * fields are hidden from the debugger so that only the properties show.
 */
using static ValidatorForBigValues.Modules.clLengthUnit;
using System.Diagnostics;

namespace ImportList.Common.Data
{
    public class UnitsUtils
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Name = string.Empty;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UnitsName _Units = UnitsName.Foot;

        public UnitsUtils()
        {
        }

        public string Name
        {
            get => _Name;
            set => _Name = value;
        }
        public UnitsName Units
        {
            get => _Units;
            set => _Units = value;
        }
    }
}
