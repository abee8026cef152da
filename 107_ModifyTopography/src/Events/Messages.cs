/*
 * Holds a shared failure definition id, null here, and the translated variable-material message
 * text.
 */
using ModifyTopography.Common;

namespace ModifyTopography.Events
{
    internal static class Messages
    {
        public static Autodesk.Revit.DB.FailureDefinitionId FailureDefinitionId = null;
        public static string VariableMaterialFailureText = MLService.Translate("msgVariableMaterial");

    }
}
