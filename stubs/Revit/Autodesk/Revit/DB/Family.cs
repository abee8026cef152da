// Stand-in for the host (Revit API): a loaded family, the element its types belong to.
namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
        /// <summary>Stand-in only: the family document that EditFamily opens.</summary>
        internal Document FamilyDocument { get; } = new Document { IsFamilyDocument = true };
    }
}
