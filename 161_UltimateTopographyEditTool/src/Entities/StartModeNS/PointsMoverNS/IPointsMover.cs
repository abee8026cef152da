/*
 * Declares moving and copying over lists of IHighlightElement, each call taking the UIApplication
 * and returning nothing.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsMoverNS
{
    interface IPointsMover
    {
        /// <summary>
        /// Takes the same argument types as CopyTopoPoints, so a call to the wrong one of the two
        /// still compiles.
        /// </summary>
        void MoveTopoElements(UIApplication uiapp, IList<IHighlightElement> topoElements);
        void CopyTopoPoints(UIApplication uiapp, IList<IHighlightElement> highlightedElements);
    }
}
