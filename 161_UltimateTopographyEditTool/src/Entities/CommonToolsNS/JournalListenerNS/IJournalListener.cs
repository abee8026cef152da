/*
 * StartListening takes a UIApplication and StopListening takes no arguments. The
 * ActiveViewZoomToFit event passes two XYZ values to its handlers.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS
{
    internal interface IJournalListener
    {
        void StartListening ( UIApplication uiApp );
        void StopListening ();
        event Action<XYZ,XYZ> ActiveViewZoomToFit;
    }
}
