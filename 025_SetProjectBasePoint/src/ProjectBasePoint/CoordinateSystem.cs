/*
 * Holds one coordinate system entry. The copy constructor builds its display form: the name joined
 * with the code, a lower-cased unit, and an area type taken from the type argument, where "0" maps
 * to a localized label. ToString exposes the name for display.
 */
using SetProjectBasePoint.MultiLang;
using System;

namespace SetProjectBasePoint.ProjectBasePoint
{
    public class CoordinateSystem
    {
        public CoordinateSystem()
        {
        }

        public string code { get; set; }          
        public string unit { get; set; }          
        public string name { get; set; }          
        public string area { get; set; }          
        public string areaType { get; set; }

        /// <summary>
        /// For example, name "A" with code "B" becomes "A | B". A null unit throws at ToLower, and
        /// any type other than "0" is stored as given.
        /// </summary>
        public CoordinateSystem(CoordinateSystem cs, string type)
        {
            name = cs.name + " | " + cs.code;
            code = cs.code;
            unit = cs.unit.ToLower();
            string defType = type;
            area = cs.area;
            if (defType == "0")
            {
                areaType = MultiLangController.GetStringValueByVariableName("UNDEF_COORD_SYSTEM");
                return;
            }
            if (defType == "0")
            {
                areaType = MultiLangController.GetStringValueByVariableName("SURVEY_COORD_SYSTEM");
                return;
            }
            areaType = type;
        }

        /// <summary>The shown name, which the window's FilterableComboBox filters by.</summary>
        public override string ToString() => name;
    }
}
