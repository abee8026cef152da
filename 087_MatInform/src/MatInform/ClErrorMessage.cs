/*
 * Defines and posts two Revit failure messages whose ids are built from GUID strings in the
 * project resources: an error about dimensions and a warning about approximately built walls. Each
 * Register method must run before its matching Create method posts a message with that id, because
 * Revit only accepts failures whose definition is already registered. Both definitions offer the
 * DeleteElements resolution type and make it the default.
 */
using Autodesk.Revit.DB;
using MatInform.Properties.Lang;
using System;
using System.Collections.Generic;

namespace MatInform
{
    public class ClErrorMessage
    {
        /// <summary>
        /// Регистрация сообщения об ошибке
        /// </summary>
        public static void RegisterErrorMessage()
        {
            // The same resource GUID is parsed again in CreateErrorMessage, and both must give the
            // same id for the posted message to match this definition.
            FailureDefinition failureDefinition = FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(new Guid(MatInform.Properties.Resources.fdDimensions)), FailureSeverity.Error, langu.fdDimensions);
            failureDefinition.AddResolutionType(FailureResolutionType.DeleteElements, langu.fdCaptionDelete, typeof(DeleteElements));
            failureDefinition.SetDefaultResolutionType(FailureResolutionType.DeleteElements);
        }

        public static void CreateErrorMessage(Document _doc, IList<ElementId> ids)
        {
            FailureMessage failMessage = new FailureMessage(new FailureDefinitionId(new Guid(MatInform.Properties.Resources.fdDimensions)));
            failMessage.SetFailingElements(ids);
            failMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(_doc, ids));
            // PostFailure needs an open transaction on _doc, and the failure is processed when
            // that transaction ends.
            _doc.PostFailure(failMessage);
        }
        /// <summary>
        /// Регистрация сообщения об ошибке
        /// </summary>
        public static void RegisterApproximatePathMessage()
        {
            FailureDefinition failureDefinition = FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(new Guid(MatInform.Properties.Resources.fdSomeWalls)), FailureSeverity.Warning, langu.fdSomeWalls);
            failureDefinition.AddResolutionType(FailureResolutionType.DeleteElements, langu.fdCaptionShow, typeof(DeleteElements));
            failureDefinition.SetDefaultResolutionType(FailureResolutionType.DeleteElements);
        }

        public static void CreateApproximatePathMessage(Document _doc, IList<ElementId> ids)
        {
            FailureMessage failMessage = new FailureMessage(new FailureDefinitionId(new Guid(MatInform.Properties.Resources.fdSomeWalls)));
            failMessage.SetFailingElements(ids);
            DeleteElements.Create(_doc, ids);
            _doc.PostFailure(failMessage);
        }
    }
}
