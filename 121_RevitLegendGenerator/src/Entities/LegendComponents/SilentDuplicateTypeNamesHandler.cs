/*
 * Copy-paste handler that resolves duplicate type names by keeping the types already in the
 * destination, so copying shows no dialog.
 */
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.LegendComponents
{
    public class SilentDuplicateTypeNamesHandler : IDuplicateTypeNamesHandler
    {
        #region Implementation of IDuplicateTypeNamesHandler

        public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
        {
            return DuplicateTypeAction.UseDestinationTypes;
        }

        #endregion
    }
}
