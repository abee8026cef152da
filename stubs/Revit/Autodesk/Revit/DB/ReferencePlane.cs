// Stand-in for the host (Revit API): a reference plane, held as an element between its two ends.
namespace Autodesk.Revit.DB
{
    public class ReferencePlane : Element
    {
        public XYZ BubbleEnd { get; set; } = XYZ.Zero;

        /// <summary>Stand-in only: the vector the plane was drawn with, in its plane.</summary>
        public XYZ CutVector { get; set; }

        public XYZ FreeEnd { get; set; } = XYZ.BasisX;

        public Reference GetReference() => new Reference(this);

        public XYZ Normal => (FreeEnd - BubbleEnd).CrossProduct(CutVector ?? XYZ.BasisZ).Normalize();
    }
}
