/*
 * Stores the UI application in Transmitter and derives the template path from the active document,
 * which must exist.
 */
using Autodesk.Revit.UI;
using WalEditorAdvancedData;

namespace WalEditorAdvanced.Common;

static class TransmitterInit
{
    public static void Run(UIApplication uiApplication)
    {
        Transmitter.uiapp = uiApplication;        

        Transmitter.pathToRFT =
            VersionPathMaker.Make(Transmitter.uiapp.ActiveUIDocument.Document, StringConst.templateName);
    }
}
