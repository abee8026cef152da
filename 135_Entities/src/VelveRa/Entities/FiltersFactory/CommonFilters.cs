/*
 * Holds shared host checks. HostFilter matches floors, roofs and toposolids by class, and
 * IsFloorOrRoofWithProjectToSide accepts only a Floor or RoofBase whose HOST_PROJ_TYPE_PARAM
 * integer is 2.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;

namespace VelveRa.Entities.FiltersFactory
{
    public static class CommonFilters
    {
        public static ElementFilter HostFilter
        {
            // A new filter object is built on every read of the property.
            get
            {
                List<Type> types = new();
                types.Add(typeof(Floor));
                types.Add(typeof(RoofBase));
                types.Add(typeof(Toposolid));
                return new ElementMulticlassFilter(types);
            }
        }

        public static bool IsFloorOrRoofWithProjectToSide(Element element)
        {
            return IsRoofOrFloor(element) && IsProjectedToTheSide(element);
        }

        private static bool IsProjectedToTheSide(Element element)
        {
            Parameter? typeOfProjection = element.get_Parameter(BuiltInParameter.HOST_PROJ_TYPE_PARAM);
            // A missing parameter counts as 0, so the element fails the check.
            int val = typeOfProjection?.AsInteger() ?? 0;

            return val == 2;
        }

        private static bool IsRoofOrFloor(Element element)
        {
            return element is Floor || element is RoofBase;
        }
    }
}
