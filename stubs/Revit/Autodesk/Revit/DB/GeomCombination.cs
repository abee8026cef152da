// Stand-in for the host (Revit API): forms of a family joined into one geometry.
namespace Autodesk.Revit.DB
{
    public class GeomCombination : CombinableElement
    {
        public CombinableElementArray AllMembers { get; } = new CombinableElementArray();
    }
}
