using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel
{
    /// <summary>
    /// A piece of a triangle that falls in one range, with that range's colour (null for a hidden range).
    /// </summary>
    public class PointsWithColor
    {
        public PointsWithColor(IList<XYZ> points, Color color)
        {
            Points = points;
            Color = color;
        }

        public Color Color { get; }

        public IList<XYZ> Points { get; }
    }
}
