// Stand-in for the host (Revit API): the crop region of a view: the rectangle of its crop box.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ViewCropRegionShapeManager
    {
        private readonly View _view;

        internal ViewCropRegionShapeManager(View view)
        {
            _view = view;
        }

        /// <summary>The crop box's outline in the plane of its minimum, as one loop.</summary>
        public IList<CurveLoop> GetCropShape()
        {
            XYZ min = _view.CropBox.Min, max = _view.CropBox.Max;
            var corners = new List<XYZ> { min, new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z) }
                .Select(_view.CropBox.Transform.OfPoint).ToList();
            return new List<CurveLoop> { CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(corners[i], corners[(i + 1) % 4])).ToList()) };
        }
    }
}
