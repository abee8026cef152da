// Stand-in for the host (Revit API): a parameter of a family document.
namespace Autodesk.Revit.DB
{
    public class FamilyParameter
    {
        internal FamilyParameter(string name, bool isInstance, ElementId id)
        {
            Definition = new InternalDefinition(name);
            Id = id;
            IsInstance = isInstance;
        }

        public Definition Definition { get; }

        public ElementId Id { get; }

        public bool IsInstance { get; }

        public bool IsReadOnly { get; internal set; }

        /// <summary>True for a shared parameter; those added by name are not shared.</summary>
        public bool IsShared { get; internal set; }
    }
}
