// Stand-in for the host (Revit API): a type of views, of one view family.
namespace Autodesk.Revit.DB
{
    public class ViewFamilyType : ElementType
    {
        public ViewFamily ViewFamily { get; set; }
    }
}
