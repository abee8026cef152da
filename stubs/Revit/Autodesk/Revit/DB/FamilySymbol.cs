// Stand-in for the host (Revit API): a family type, knowing the family it belongs to.
namespace Autodesk.Revit.DB
{
    public class FamilySymbol : ElementType
    {
        public void Activate() => IsActive = true;

        public Family Family { get; set; }

        public bool IsActive { get; private set; }
    }
}
