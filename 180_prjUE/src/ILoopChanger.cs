/*
 * Declares two by-reference transforms, one for point lists and one for curve loops.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace prjUE
{
    public interface ILoopChanger
    {
        void changeCoord(ref List<XYZ> flatPoints);
        void ChangeCurvesBack(ref CurveLoop curves);
    }
}
