// Stand-in for the host (Revit API): the type of a host element, with its compound structure.
namespace Autodesk.Revit.DB
{
    public class HostObjAttributes : ElementType
    {
        private CompoundStructure _structure;

        protected override void CopyTo(ElementType copy) => ((HostObjAttributes)copy)._structure = _structure?.Copy();

        public CompoundStructure GetCompoundStructure() => _structure?.Copy();

        public void SetCompoundStructure(CompoundStructure structure) => _structure = structure?.Copy();
    }
}
