/*
 * Holds a pair of Revit XYZ points as a two-end segment; the empty constructor leaves both ends
 * null, and the other stores the given points as they are.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ShapeByTopography
{
    //https://help.autodesk.com/view/RVT/2020/ENU/?guid=Revit_API_Revit_API_Developers_Guide_Architecture_Architecture_Floors_Revit_Created_Floors_html
    //https://help.autodesk.com/view/RVT/2020/ENU/?guid=Revit_API_Revit_API_Developers_Guide_Architecture_Floors_Creating_Floors_from_Face_html
    //https://help.autodesk.com/view/RVT/2020/ENU/?guid=Floors_example_form_dr_curtain_wall_curtain_wall_heat_map_addin_example_html

    public class LineSegment
    {
        /// <summary>
        /// Both ends are public fields with no checks, so either may be null.
        /// </summary>
        public XYZ Start, xyEnd;


        public LineSegment()
        {
        }

        public LineSegment(XYZ xyFirst, XYZ xySecond)
        {
            Start = xyFirst;
            xyEnd = xySecond;
        }
    }
}
