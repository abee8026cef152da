using CheckMulti;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Terracing.Common;
using Terracing.Settings;
using Terracing.TerracingManager;
using Terracing.Entities;

namespace Terracing.Commands
{
    /// <inheritdoc />
    /// <summary>
    /// Class TerracingCommand.
    /// Implements the <see cref="IExternalCommand" />
    /// </summary>
    /// <seealso cref="IExternalCommand" />
    [Transaction(TransactionMode.Manual)]
    public class TerracingCommand : IExternalCommand
    {
        /// <inheritdoc />
        /// <summary>
        /// Executes the specified command data.
        /// </summary>
        /// <param name="commandData">The command data.</param>
        /// <param name="message">The message.</param>
        /// <param name="elements">The elements.</param>
        /// <returns>Result.</returns>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {


            #region Check the plugin

            // Built before the document check, so it runs even when the command is later
            // cancelled.
            var dd = new clCheck(commandData.Application, Assembly.GetExecutingAssembly().Location);
            
            #endregion

            var uiDoc = commandData.Application.ActiveUIDocument;
            var doc = uiDoc.Document;
            // Cancelling here happens before GlobalVars is set, so there is nothing to reset.
            if (doc == null)
            {
                return Result.Cancelled;
            }

            #region Global vars

            GlobalVars.Set(commandData);
            // Attached before the settings dialog; the cancel and success paths detach it before
            // GlobalVars.Reset, while App still refers to the application.
            GlobalVars.App.FailuresProcessing += Failures.OnFailuresProcessing;

            #endregion

            #region Localization

            // Loaded before the settings dialog so the dialog's texts can be translated.
            MLService.Init();

            #endregion

            #region Finding the output and settings

            // A false result means the settings were not confirmed, so shared state is reset and
            // the command reports Cancelled.
            bool setSettings = TerracingSettings.SetSettingsByInterface();
            if (!setSettings)
            {
                GlobalVars.App.FailuresProcessing -= Failures.OnFailuresProcessing;
                GlobalVars.Reset();
                return Result.Cancelled;
            }

            #endregion

            #region TerracingManager

            // Building the manager from the confirmed source elements starts the terracing run.
            var terrace = new TerracingManager.TerracingManager(TerracingSettings.SourceElements);

            #endregion

            GlobalVars.App.FailuresProcessing -= Failures.OnFailuresProcessing;
            GlobalVars.Reset();
            return Result.Succeeded;
        }
    }
}
