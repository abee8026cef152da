/*
 * Pairs two Revit SlabShapeVertex references as a start and an end, with no checks on either.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ShapeByTopography
{
    //https://help.autodesk.com/view/RVT/2020/ENU/?guid=Revit_API_Revit_API_Developers_Guide_Architecture_Architecture_Floors_Revit_Created_Floors_html
    //https://help.autodesk.com/view/RVT/2020/ENU/?guid=Revit_API_Revit_API_Developers_Guide_Architecture_Floors_Creating_Floors_from_Face_html
    //https://help.autodesk.com/view/RVT/2020/ENU/?guid=Floors_example_form_dr_curtain_wall_curtain_wall_heat_map_addin_example_html

    public class clParaVertex
    {
        public SlabShapeVertex StartVertex;
        public SlabShapeVertex EndVertex;
        
        /// <summary>
        /// Leaves both vertices null until the fields are set directly.
        /// </summary>
        public clParaVertex()
        {
        }

        /// <summary>
        /// Stores v0 as the start and v1 as the end, so argument order decides the direction of the
        /// pair.
        /// </summary>
        public clParaVertex(SlabShapeVertex v0, SlabShapeVertex v1)
        {
            StartVertex = v0;
            EndVertex = v1;
        }

    }
}
