/*
 * Two-method contract: IsAvailable returns a Boolean and Start takes the UIApplication, so a
 * caller can test availability before starting.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS;
using UltimateTopographyEditTool.Entities.UpdatersNS;
using UltimateTopographyEditTool.Services.UltimateFacadeNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SplitLinesInterpolatorNS
{
    internal interface ISplitLinesInterpolator
    {
        void Start(UIApplication uiApp);
        Boolean IsAvailable();
    }
}
