/*
 * Supplies host checks for curb selection: HostFilter matches floors and roofs by class, while
 * IsFloorOrRoofWithProjectToSide also requires that a built-in integer parameter equal 2.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CurbRampCreator.Main.Selection.ManualSelection.Entities.FiltersFactory
{
    public static class CommonFilters
    {
        public static ElementFilter HostFilter
        {
            get
            {
                var types = new List<System.Type>();
                types.Add(typeof(Floor));
                types.Add(typeof(RoofBase));

                // A new multiclass filter is built on every get, so callers never share one
                // instance.
                return new ElementMulticlassFilter(types);
            }
        }

        public static bool IsFloorOrRoofWithProjectToSide(Element element)
        {
            var pass = IsFloor(element) && HasCurbProjectToSide(element);
            return pass;
        }

        private static bool HasCurbProjectToSide(Element element)
        {
            // The parameter is looked up by its numeric built-in id. When the element lacks it,
            // the value falls back to 0, so the check fails.
            var parameter = element.get_Parameter((BuiltInParameter)(-1001603));
            int value = parameter?.AsInteger() ?? 0;

            return value == 2;
        }

        private static bool IsFloor(Element element)
        {
            bool isFloor = (element is Floor) || (element is RoofBase);
            return isFloor;
        }
    }
}
