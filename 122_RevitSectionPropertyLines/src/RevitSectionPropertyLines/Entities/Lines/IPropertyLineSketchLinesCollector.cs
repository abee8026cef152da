using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities.Lines
{
    public interface IPropertyLineSketchLinesCollector
    {
        IReadOnlyCollection<ModelCurve> FindPropertyLineSketchAllLines(Document doc);

        bool IsValidSketchProjectionDetailIne(DetailLine line);

        IList<ModelCurve> FindSketchCurves(Element propertyLine);
    }
}
