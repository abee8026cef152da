// Stand-in for the host (Revit API): a family type, knowing the family it belongs to.
namespace Autodesk.Revit.DB
{
    public class FamilySymbol : ElementType
    {
        public void Activate() => IsActive = true;

        /// <summary>Stand-in only: a duplicate is of the same family and holds the same type parameter values.</summary>
        protected override void CopyTo(ElementType copy)
        {
            ((FamilySymbol)copy).Family = Family;
            foreach (var parameter in GetOrderedParameters())
                copy.AddParameter(parameter.Copy());
        }

        public Family Family { get; set; }

        public bool IsActive { get; private set; }

        protected override bool SameFamily(ElementType other) => ((FamilySymbol)other).Family == Family;
    }
}
