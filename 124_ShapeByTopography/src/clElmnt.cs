/*
 * Gathers, in one mutable record, the data kept for a single Revit element: its points, pairs of
 * slab shape vertices, three lists of line segments, boundary curves and references to the
 * element, its id and its slab shape editor. The constructor creates every list empty so items can
 * be added at once, while slabShapeEditor, ElementId, Element and MaxX keep their defaults of null
 * and zero until assigned.
 */
using System.Collections.Generic;

using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ShapeByTopography
{
    //https://help.autodesk.com/view/RVT/2020/ENU/?guid=Revit_API_Revit_API_Developers_Guide_Architecture_Architecture_Floors_Revit_Created_Floors_html
    //https://help.autodesk.com/view/RVT/2020/ENU/?guid=Revit_API_Revit_API_Developers_Guide_Architecture_Floors_Creating_Floors_from_Face_html
    //https://help.autodesk.com/view/RVT/2020/ENU/?guid=Floors_example_form_dr_curtain_wall_curtain_wall_heat_map_addin_example_html
        
    public class clElmnt
    {
        public List<XYZ> Points;
        public List<clParaVertex> SplitLine;
        public SlabShapeEditor slabShapeEditor;
        public ElementId ElementId;

        public List<LineSegment> vertSLReper;
        public List<LineSegment> vertSL2;
        public List<LineSegment> vertSLDel;

        public Element Element;
        public List<Curve> BoundaryFloor;

        public double MaxX;
        
        public clElmnt()
        {
            Points = new List<XYZ>();
            SplitLine = new List<clParaVertex>();
            vertSLReper = new List<LineSegment>();
            vertSL2 = new List<LineSegment>();
            vertSLDel = new List<LineSegment>();
            BoundaryFloor = new List<Curve>();
        }

    }
}
