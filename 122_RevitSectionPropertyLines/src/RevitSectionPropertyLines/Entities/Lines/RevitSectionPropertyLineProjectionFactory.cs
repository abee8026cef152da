/*
 * Projects a property line's start point along its own direction onto the section's plane. It
 * returns a single vertical line at that plan position, spanning the given Z range.
 */
using Autodesk.Revit.DB;
using RevitSectionPropertyLines.Entities.Dimensions;
using System.Collections.Generic;

namespace RevitSectionPropertyLines.Entities.Lines
{
  public class RevitSectionPropertyLineProjectionFactory : ISectionPropertyLineProjectionFactory
  {
    public IEnumerable<Line> CreateProjection(View view
      , Curve propertyLine
      , Range dimensions)
    {
      XYZ point = propertyLine.Evaluate(0, true);
      XYZ dir = propertyLine.ComputeDerivatives(0,true).BasisX.Normalize();

      Transform transform = view.CropBox.Transform;
      // This is the signed distance of the start point from the view plane along BasisZ. Moving
      // −dist/(dir·BasisZ) along dir lands on the plane: for a distance of 10 and dir·Z of 0.5,
      // the point moves −20 along dir.
      double dist = (point - transform.Origin).DotProduct(transform.BasisZ);
      double normalDistance = -1.0 / dir.DotProduct(transform.BasisZ);
      XYZ prjrctedPoint = point + normalDistance * dist * dir;

      return new List<Line>
      {
        Line.CreateBound(
          new XYZ(prjrctedPoint.X, prjrctedPoint.Y, dimensions.Start)
          , new XYZ(prjrctedPoint.X, prjrctedPoint.Y, dimensions.End))
      };
    }
  }
}
