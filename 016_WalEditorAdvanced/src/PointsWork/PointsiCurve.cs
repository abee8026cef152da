/*
 * Pairs a curve with a point list that starts empty.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace WalEditorAdvanced.PointsWork
{
    internal class PointsiCurve
    {
        public iCurve iC;
        public List<XYZ> points = new List<XYZ>();
    }
}
