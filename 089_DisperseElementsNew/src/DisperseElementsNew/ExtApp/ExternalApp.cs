/*
 * Revit application entry point. At startup it loads localization, resets the last saved scatter
 * element id and registers the add-in's failure definitions, each keyed by a GUID from ProjectGuid
 * with a translated message and a severity. Then ColorManager joins the application, and at
 * shutdown ColorManager resets it. Every registration sits in its own try with an empty catch, so
 * one failure neither stops the others nor fails the startup.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DisperseElementsNew.Common;
using DisperseElementsNew.Messages.GroupCreationMessageNS;
using System;
using System.Windows;

namespace DisperseElementsNew.ExtApp
{
    public class ExternalApp : IExternalApplication
    {
        #region Properties

        /// <summary>
        /// OnStartup sets this to InvalidElementId before anything else runs.
        /// </summary>
        public ElementId LastSavedScatterElemId { get; set; }


        #endregion

        public Result OnStartup(UIControlledApplication application)
        {
            // Loaded first so that all the Translate calls in the registrations below run after
            // it.
            LocalizationHelper.LoadMultiLan();
            LastSavedScatterElemId = ElementId.InvalidElementId;


            HostDoesntExistWarningMessage();

            AllHostDoesntExistWarningMessage();

            GroupChangedWarningMessage();

            LevelDoesntExistErrorMessage();

            ScatterElementDoesntExistErrorMessage();

            GroupCreationStarted();

            CantSelectedAreaMessage();


            ColorManager.JoinAsserts(application);
            return Result.Succeeded;
        }
        /// <summary>
        /// Calls ColorManager.Reset with the same application object that JoinAsserts received at
        /// startup.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            ColorManager.Reset(application);
            return Result.Succeeded;
        }

        /// <summary>
        /// Builds the failure id from the GUID string in ProjectGuid and registers it with Warning
        /// severity. If new Guid throws on a malformed string or CreateFailureDefinition throws,
        /// the empty catch swallows the exception.
        /// </summary>
        private void HostDoesntExistWarningMessage()
        {
            try
            {
                var guid = new Guid(ProjectGuid.HostDoesntExistWarningMessage);
                var id = new FailureDefinitionId(guid);
                FailureDefinition.CreateFailureDefinition(id, FailureSeverity.Warning, LocalizationHelper.Translate("Статус элемента не определен, поэтому проверка по нему не сработала."));
            }
            catch
            {
            }
        }

        private void AllHostDoesntExistWarningMessage()
        {
            try
            {
                var guid = new Guid(ProjectGuid.AllHostDoesntExistWarningMessage);
                var id = new FailureDefinitionId(guid);
                FailureDefinition.CreateFailureDefinition(id, FailureSeverity.Warning, LocalizationHelper.Translate("Статусы элементов не определены, поэтому проверка не сработала."));
            }
            catch
            {
            }
        }

        private void GroupChangedWarningMessage()
        {
            try
            {
                var guid = new Guid(ProjectGuid.GroupChangedWarningMessage);
                var id = new FailureDefinitionId(guid);
                FailureDefinition.CreateFailureDefinition(id, FailureSeverity.Warning, LocalizationHelper.Translate("Последним изменяемым элементом была удалена @Группа@ или @Группы@, с которыми он состоял. В элементе выбраны все оставшиеся группы."));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same pattern as the warnings, but with Error severity instead of Warning.
        /// </summary>
        private void LevelDoesntExistErrorMessage()
        {
            try
            {
                var guid = new Guid(ProjectGuid.LevelDoesntExistErrorMessage);
                var id = new FailureDefinitionId(guid);
                FailureDefinition.CreateFailureDefinition(id, FailureSeverity.Error, LocalizationHelper.Translate("Уровень привязки элементов не определен. Проверьте наличие и правильность значения параметра 'Уровень'."));
            }
            catch
            {
            }
        }

        private void ScatterElementDoesntExistErrorMessage()
        {
            try
            {
                var guid = new Guid(ProjectGuid.ScatterElementDoesntExistErrorMessage);
                var id = new FailureDefinitionId(guid);
                FailureDefinition.CreateFailureDefinition(id, FailureSeverity.Error, LocalizationHelper.Translate("Один или несколько элементов-групп не найдены. Возможно, элементы принадлежат удаленной группе-связке."));
            }
            catch
            {
            }
        }


        /// <summary>
        /// Registration of this message is delegated to GroupCreationMessage, under the same
        /// catch-all guard as the others.
        /// </summary>
        private void GroupCreationStarted()
        {
            try
            {
                new GroupCreationMessage().Register();
            }
            catch { }
        }

        private void CantSelectedAreaMessage()
        {
            try
            {
                var guid = new Guid(ProjectGuid.CantSelectedAreaMessage);
                var id = new FailureDefinitionId(guid);
                FailureDefinition.CreateFailureDefinition(id, FailureSeverity.Warning, LocalizationHelper.Translate("Выбрана только часть элементов, а хост выбран целиком! Проверьте, пожалуйста, внимательно!"));
            }
            catch
            {
            }
        }

    }
}
