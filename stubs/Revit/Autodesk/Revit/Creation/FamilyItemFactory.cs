// Stand-in for the host (Revit API): the creation methods of a family document.
namespace Autodesk.Revit.Creation
{
    public class FamilyItemFactory : Document
    {
        internal FamilyItemFactory(Autodesk.Revit.DB.Document document) : base(document) { }
    }
}
