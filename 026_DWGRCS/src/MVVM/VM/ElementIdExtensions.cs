/*
 * Converts a Revit element id to an int, choosing the id property by the given version number.
 */
using Autodesk.Revit.DB;
namespace DWGRCS.MVVM.VM {
    public static class ElementIdExtensions {
        public static int GetInteger(this ElementId elementId, int version) {
            // A null id gives 0; from 2024 on, a Value outside int range throws OverflowException.
            return version < 2024
                ? elementId?.IntegerValue ?? 0
                : checked((int)(elementId?.Value ?? 0));
        }
    }
}
