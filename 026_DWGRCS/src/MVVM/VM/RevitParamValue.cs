/*
 * Holds a Revit parameter value in four typed slots (string, integer, double, boolean) behind
 * plain get/set properties; nothing links the slots, so the caller decides which one carries the
 * value.
 */
using Autodesk.Revit.DB;

namespace DWGRCS.MVVM.VM
{
    /// <summary>
    /// this class represent value of parameter in revit
    /// </summary>
    public class RevitParamValue
    {
        private string _strValue;
        private int _intValule;
        private double _dblValue;
        private bool _boolValue;

        /// <summary>
        /// Unset slots keep their defaults: null string, zero numbers, false.
        /// </summary>
        public RevitParamValue()
        {
        }

        public string StrValue { get => _strValue; set => _strValue = value; }
        public int IntValule { get => _intValule; set => _intValule = value; }
        public double DblValue { get => _dblValue; set => _dblValue = value; }
        public bool BoolValue { get => _boolValue; set => _boolValue = value; }
    }
}
