// Stand-in for the host (Revit API): a solid or void form of a family document.
namespace Autodesk.Revit.DB
{
    public abstract class GenericForm : CombinableElement
    {
        private FamilyElementVisibility _visibility = new FamilyElementVisibility();

        public bool IsSolid { get; set; } = true;

        public FamilyElementVisibility GetVisibility() => _visibility;

        public void SetVisibility(FamilyElementVisibility visibility) => _visibility = visibility;
    }
}
