using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitSectionPropertyLines.Entities.Dimensions;

namespace RevitSectionPropertyLines.Entities.Lines
{
    public interface ISectionPropertyLineProjectionFactory
    {
        IEnumerable<Line> CreateProjection(View view, Curve curve, Range viewRange);
    }
}
