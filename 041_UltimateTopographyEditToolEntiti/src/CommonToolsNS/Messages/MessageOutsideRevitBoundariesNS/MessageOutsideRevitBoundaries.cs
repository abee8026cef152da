/*
 * Shows a Revit task dialog whose main instruction is the localized points-creation failure text,
 * resolved from the main IoC container each time Post runs.
 */
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.MessageOutsideRevitBoundariesNS
{
    /// <summary>
    /// Сообщение, выводящееся при попадании объекта за границы Revit
    /// </summary>
    class MessageOutsideRevitBoundaries: IMessageOutsideRevitBoundaries
    {
        /// <summary>
        /// Создание сообщения
        /// </summary>
        public void Post()
        {
            var mainInstruction =
                IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.CreatePointsFail);

            // The caption is a fixed title and Id is the dialog's identifier string.
            var taskDialog = new TaskDialog("Ultimate Topography Tool")
            {
                MainInstruction = mainInstruction,
                Id = "103"
            };

            // The dialog is modal, so Post returns only after the user closes it.
            taskDialog.Show();
        }    
    }
}
