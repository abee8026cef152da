/*
 * Turns the showing of one dialog into work run later: when the dialog's id equals the compared
 * value, an Idling handler is attached, and on the next idle pass it detaches itself and, if a
 * document is active, raises a new external event around a ParameterUpdaterExternalEvent.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using PlantingFamilyManager;
using Autodesk.Revit.UI.Events;
using PlantingFamilyManager.Handlers;

internal static class DialogIdlingHook
{
    internal static void OnDialogBoxShowing(object a, DialogBoxShowingEventArgs e)
    {
        bool flag = e.DialogId != StringLookup.ke(726360828);
        if (!flag)
        {
            UIApplication uiApplication = (UIApplication)a;
            uiApplication.Idling += OnIdling;
        }
    }

    private static void OnIdling(object a, IdlingEventArgs e)
    {
        UIApplication uiApplication = (UIApplication)a;
        // Detached first so each attachment fires on a single idle pass.
        uiApplication.Idling -= OnIdling;
        Document document = uiApplication.ActiveUIDocument?.Document;
        bool flag2 = document == null;
        if (!flag2)
        {
            ParameterUpdaterExternalEvent parameterUpdaterExternalEvent =
                new ParameterUpdaterExternalEvent();
            ExternalEvent externalEvent = ExternalEvent.Create(parameterUpdaterExternalEvent);
            externalEvent.Raise();
        }
    }
}
