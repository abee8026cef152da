#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    /// <summary>Фабрика элементов Queryer-а</summary>
    public interface IModelQueryFactory
    {
        /// <summary>Создать фильтр плоскости эскизов</summary>
        ElementFilter CreateIsogypsumSketchPlaneFilter(Document document, double elevation);

        /// <summary>Создать фильтр опорных плоскостей</summary>
        ElementFilter CreateIsogypsumReferencePlaneFilter(Document document, double elevation);

        /// <summary>Создать фильтр изогипс</summary>
        ElementFilter CreateIsogypsumsFilter();

        /// <summary>Создать фильтр перекрытий</summary>
        ElementFilter CreateFloorsFilter();

        /// <summary>Создать фильтр типов линий</summary>
        ElementFilter CreateGraphicsStylesFilter();

        /// <summary>Создать фильтр перекрытий и крыш</summary>
        ElementFilter CreateFloorOrRoofFilter();
    }
}
