using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System.Collections.Generic;
using System.Linq;

namespace AssemblyContentParameterSettings.Messages
{
    public static class DeleteWarning
    {
        /// <summary>
        /// Удаление предупреждения о наложении стен при создании фиктивной стены
        /// </summary>
        /// <param name="sender">Объект, передавший событие</param>
        /// <param name="e">Аргументы события обработки предупреждений и неудаляемых ошибок пользователем во время транзакции</param>
        public static void DeleteDummyWallWarn(object sender, FailuresProcessingEventArgs e)
        {
            // Every message is copied to a list before deleting, so deleting does not change the
            // collection being iterated.
            FailuresAccessor failAccessor = e.GetFailuresAccessor();

            List<FailureMessageAccessor> failList = failAccessor.GetFailureMessages().ToList();
            foreach (FailureMessageAccessor fail in failList)
            {
                // Only wall overlap warnings are removed; any other warning is left for normal
                // processing.
                if (fail.GetFailureDefinitionId() == BuiltInFailures.OverlapFailures.WallsOverlap)
                {
                    failAccessor.DeleteWarning(fail);
                }
            }
        }

        /// <summary>
        /// Удаление предупреждений из транзакций, которые выполняются параллельно другим важным операциям
        /// </summary>
        /// <param name="sender">Объект, передавший событие</param>
        /// <param name="e">Аргументы события обработки предупреждений и неудаляемых ошибок пользователем во время транзакции</param>
        public static void EditFamilyWarnings(object sender, FailuresProcessingEventArgs e)
        {
            FailuresAccessor failAccessor = e.GetFailuresAccessor();

            List<FailureMessageAccessor> failList = failAccessor.GetFailureMessages().ToList();
            foreach (FailureMessageAccessor fail in failList)
            {
                // Every warning is passed to DeleteWarning with no filter by kind; errors are left for normal processing.
                if (fail.GetSeverity() == FailureSeverity.Warning)
                    failAccessor.DeleteWarning(fail);
            }
        }
    }
}
