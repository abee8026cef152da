using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Query
{
    public interface IModelQueryFactory
    {
        ElementFilter CreateMaterialSymbolThumbnailElement();

        ElementFilter CreateFloorPlanViewsFilter();

        ElementFilter CreateCenterLeftToRightReferencePlaneElementFilter();

        ElementFilter CreateCenterFrontToBackReferencePlaneElementFilter();

        ElementFilter CreateRangeLegendSymbolsFilter();

        ElementFilter CreateLegendComponentFilter();

        ElementFilter CreateRangeLegendComponentFilter();

        ElementFilter CreateTagsFilter();
    }
}
