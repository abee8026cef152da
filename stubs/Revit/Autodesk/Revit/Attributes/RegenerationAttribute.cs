// Stand-in for the host (Revit API): says when the host regenerates for a command.
using System;

namespace Autodesk.Revit.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption regenerationOption)
        {
            Option = regenerationOption;
        }

        public RegenerationOption Option { get; }
    }
}
