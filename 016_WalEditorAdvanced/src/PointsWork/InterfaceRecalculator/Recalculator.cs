/*
 * Rewrites every point in the four lists of each PairLftRght. The point is passed with
 * Unbound(Nrm_X_HLine(0)) and the plane from Axe(Origin, AxeX, AxeY) to proj_OnUnbound_onPlane,
 * wrapped by XYZNew, and has trueOrigin subtracted. Each list is replaced by a new list.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;
using System.Linq;
using static GeometryHelpers;


using WalEditorAdvancedData;

namespace WalEditorAdvanced.PointsWork.InterfaceRecalculator
{
    internal class Recalculator : IRecalculator
    {
        public Recalculator() { }

        public void AbsoluteToRelativeCoords(XYZ trueOrigin, ref List<PairLftRght> pairTopDowns)
        {
            for (int i = 0; i < pairTopDowns.Count; i++)
            {
                
              // The lists are fields passed by ref, so Work can swap each one for its recalculated
              // copy.
              Work(trueOrigin, ref pairTopDowns[i].lftTop, ref pairTopDowns[i].rghtTop, ref pairTopDowns[i].lftBot, ref pairTopDowns[i].rghtBot);
            }
        }
        void Work(XYZ trueOrigin, ref  List<XYZ> lftTop, ref  List<XYZ> rghtTop, ref  List<XYZ> lftBot, ref  List<XYZ> rghtBot)
        {
            lftTop = Recalculate(lftTop, trueOrigin);
            rghtBot = Recalculate(rghtBot, trueOrigin);

            rghtTop = Recalculate(rghtTop, trueOrigin);
            lftBot = Recalculate(lftBot, trueOrigin);
        }

        public List<XYZ> Recalculate(List<XYZ> list, XYZ trueOrigin)
        {
            return list.Select(point => XYZNew(proj_OnUnbound_onPlane(point, Unbound(Nrm_X_HLine(0)), Axe(Origin, AxeX, AxeY).to_plane())) - trueOrigin).ToList();
        }

    }
}
