/*
 * Registers one Error-severity failure definition with a delete-elements resolution, and posts it
 * against a set of elements. DefineFailure has to run first: the static id guards it, so the
 * definition is registered once per session. ReportFailure returns without posting anything until
 * that id exists.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

internal static class FailureReporter2
{
    #region Ошибки
    private static FailureDefinitionId s_FailureMessage = null;
    private static readonly Guid s_GuidFailureMessage = new Guid("3D54F2BE-F2E1-4CD9-818E-FC2F8F38EBB6");

    public static void DefineFailure()
    {
        // A second call returns here, so the same GUID is never registered twice.
        if (s_FailureMessage != null) return;

        s_FailureMessage = new FailureDefinitionId(s_GuidFailureMessage);

        try
        {
            FailureDefinition failureDef = FailureDefinition.CreateFailureDefinition(
                s_FailureMessage,
                FailureSeverity.Error, 
                LocalizationHelper.Localize("$ErrorOptionB_Message")
                ); 

            failureDef.AddResolutionType(FailureResolutionType.DeleteElements, LocalizationHelper.Localize("$ErrorOptionB_Resolve"), typeof(DeleteElements));
        }
        catch (Exception msgex){ }
    }


    /// <param name="currentDoc">активный проект</param>
    /// <param name="allFailingElements">элементы в ошибке</param>
    public static void ReportFailure(Document currentDoc, ICollection<ElementId> allFailingElements)
    {
        if (s_FailureMessage == null)
        {
            return;
        }

        try
        {
            var failMez = new FailureMessage(s_FailureMessage);

            // The resolution deletes exactly the elements passed in, so choosing it removes every
            // failing element together.
            failMez.AddResolution(FailureResolutionType.DeleteElements,
                        DeleteElements.Create(currentDoc, allFailingElements.ToArray()));

            failMez.SetFailingElements(allFailingElements);

            // PostFailure needs an open transaction on currentDoc, and any exception raised while
            // building or posting the message is swallowed.
            currentDoc.PostFailure(failMez);
        }
        catch (Exception msgex) { }
    }
    #endregion
}
