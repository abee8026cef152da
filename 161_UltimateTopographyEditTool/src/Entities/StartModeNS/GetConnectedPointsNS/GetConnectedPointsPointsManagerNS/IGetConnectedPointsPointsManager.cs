/*
 * Declares point handling set up from a UIDocument, in which ProceedPoint maps an XYZ to a list of
 * ITopoPoint and a separate call removes the previous highlighting.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.GetConnectedPointsPointsManagerNS
{
    interface IGetConnectedPointsPointsManager
    {
        IList<ITopoPoint> ProceedPoint(XYZ point);
        /// <summary>
        /// The parameter is named doc but is a UIDocument, not a Document.
        /// </summary>
        void Init(UIDocument doc);
        void UnhighlightPreviousTraectory();
    }
}
