using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities.Model
{
    public interface IModelQueryFactory
    {
        ElementFilter CreateGridsFilter();

        ElementFilter CreatePropertyLinesFilter();

        ElementFilter CreateSketchModelLinesFilter();

        ElementFilter CreatePropertyLineSketchProjectionLinesFilter();
    }
}
