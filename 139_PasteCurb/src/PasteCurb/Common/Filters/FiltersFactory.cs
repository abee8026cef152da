/*
 * Builds Revit element filters for curb railings, their sketch lines and eligible host elements,
 * plus a check for floors or roofs by edge slope calculation method. Every property builds a new
 * filter object each time it is read.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using PasteCurb.Entities.Storages;
using Autodesk.Revit.UI.Selection;
using PasteCurb.IoC;

namespace PasteCurb.Common.Filters
{
    public class FiltersFactory
    {
        public FiltersFactory()
        {
        }

        public static ElementFilter CurbFilter
        {
            get
            {
                // Both conditions must hold: the element is a Railing and carries data in the
                // RailingToOpeningIdentityStorageV2 schema.
                return new LogicalAndFilter(new ElementClassFilter(typeof(Railing)),
                    new ExtensibleStorageFilter(RailingToOpeningIdentityStorageV2.Guid));
            }
        }

        public static ElementFilter RailingSketchLine
        {
            get
            {
                return new LogicalAndFilter(new ElementClassFilter(typeof(CurveElement)),
                    new ElementCategoryFilter(new ElementId(BuiltInCategory.OST_Sketch)));
            }
        }

        public static ElementFilter CurbSketchLine
        {
            get
            {
                // Narrows the sketch-line filter to lines that carry the StorageCurbSketchLinesV2
                // schema.
                return new LogicalAndFilter(RailingSketchLine,
                    new ExtensibleStorageFilter(StorageCurbSketchLinesV2.Guid));
            }
        }

        public static ISelectionFilter CurbHostSelectionFilter => new CurbHostFilter();

        public static ElementFilter GetHostFilter()
        {
            var countsListV1 = new List<System.Type> {typeof(Floor), typeof(TopographySurface), typeof(RoofBase)};
            var hostFilter = new ElementMulticlassFilter(countsListV1);
            var unityContainer = IoCContainer.MainResolve<IMessageSink>();
            // Toposolid is referenced only after this version check, so on earlier versions only
            // the three-class filter is built.
            if (!unityContainer.Is2024Plus())
            {
                return hostFilter;
            }

            ElementFilter toposolidFilter = GetToposolidFilter();
            // On 2024 and later an element passes if it matches the class list or is a Toposolid.
            var logicalOrFilter = new LogicalOrFilter(hostFilter, toposolidFilter);
            return logicalOrFilter;
        }

        private static ElementFilter GetToposolidFilter()
        {
            return new ElementClassFilter(typeof(Toposolid));
        }

        public static bool IsFloorOrRoofWithProjectToSide(Element element)
        {
            return IsFloorOrRoof(element) && IsProjectionSideOrVertical(element);
        }

        private static bool IsProjectionSideOrVertical(Element element)
        {
            var param = element.get_Parameter(BuiltInParameter.ROOF_EDGE_SLOPE_CALCULATION_METHOD);
            // Only integer value 2 counts; a missing parameter gives null, which never equals 2,
            // so the method returns false.
            bool isModeSideOrVertical = param?.AsInteger() == 2;
            return isModeSideOrVertical;
        }

        private static bool IsFloorOrRoof(Element element)
        {
            return element is Floor || element is RoofBase;
        }
    }
}
