/*
 * Asks the user to confirm before an operation goes on, using an OK/Cancel task dialog with
 * localized text, and returns the answer as a bool.
 */
using Autodesk.Revit.UI;
using System;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ToposolidNewPointsWillBeAddedMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class ToposolidNewPointsWillBeAddedMessage :
        IToposolidNewPointsWillBeAddedMessage
    {
        public bool Post()
        {
            // Becomes empty text when the key has neither a translation nor a default.
            string mainInstruction = IoCContainer.ResolveMain<IMultiLangManager>()
                .GetValue(MultiLangKey.harold_d_egan_jr_PC_0061);

            TaskDialog taskDialog = new TaskDialog("UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.ToposolidNewPointsWillBeAddedMessageNS.ToposolidNewPointsWillBeAddedMessage")
            {
                MainInstruction = mainInstruction,
                CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel,
                Id = "38586"
            };

            TaskDialogResult result = taskDialog.Show();

            // Only Ok counts as consent; Cancel, or closing the dialog any other way, returns
            // false.
            return result.Equals(TaskDialogResult.Ok);
        }
    }
}
