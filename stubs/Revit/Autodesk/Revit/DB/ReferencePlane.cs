// Stand-in for the host (Revit API): a reference plane of a family, through two points along its line and a cut vector.
namespace Autodesk.Revit.DB
{
    public class ReferencePlane : Element
    {
        public XYZ BubbleEnd { get; set; }

        public XYZ FreeEnd { get; set; }

        public XYZ Normal => (FreeEnd - BubbleEnd).CrossProduct(CutVector ?? XYZ.BasisZ).Normalize();

        /// <summary>Stand-in only: the vector the plane was drawn with, in its plane.</summary>
        public XYZ CutVector { get; set; }
    }
}
