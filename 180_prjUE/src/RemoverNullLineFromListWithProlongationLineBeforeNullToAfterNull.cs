using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace prjUE
{
    /// <summary>
    /// Drops the empty lines that flattening a wall's outline leaves (none, or shorter than the
    /// host's shortest curve), and carries the line before each one on to the start of the line
    /// after it, so the outline stays closed.
    /// </summary>
    public static class RemoverNullLineFromListWithProlongationLineBeforeNullToAfterNull
    {
        private const double ShortCurveTolerance = 0.00256;

        public static void Run(List<Curve> curves)
        {
            for (int i = curves.Count - 1; i >= 0; i--)
            {
                if (curves[i] != null && curves[i].Length >= ShortCurveTolerance)
                    continue;
                curves.RemoveAt(i);
                if (curves.Count < 2)
                    continue;
                int before = (i - 1 + curves.Count) % curves.Count;
                int after = i % curves.Count;
                if (curves[before] is Line line && curves[after] != null)
                {
                    XYZ end = curves[after].GetEndPoint(0);
                    if (line.GetEndPoint(0).DistanceTo(end) >= ShortCurveTolerance)
                        curves[before] = Line.CreateBound(line.GetEndPoint(0), end);
                }
            }
        }
    }
}
