// Stand-in for the host (Revit API): a parameter of a family document.
namespace Autodesk.Revit.DB
{
    public class FamilyParameter
    {
        internal FamilyParameter(string name, bool isInstance, ElementId id, ForgeTypeId groupTypeId = null, ForgeTypeId specTypeId = null)
        {
            Definition = new InternalDefinition(name, BuiltInParameter.INVALID, specTypeId) { GroupTypeId = groupTypeId };
            Id = id;
            IsInstance = isInstance;
        }

        public Definition Definition { get; }

        /// <summary>The formula that drives the parameter's value (null: none).</summary>
        public string Formula { get; internal set; }

        public ElementId Id { get; }

        /// <summary>Whether a formula may drive the parameter: not for a built-in one.</summary>
        public bool CanAssignFormula => !(Definition is InternalDefinition definition) || definition.BuiltInParameter == BuiltInParameter.INVALID;

        public bool IsDeterminedByFormula => !string.IsNullOrEmpty(Formula);

        public bool IsInstance { get; }

        public bool IsReadOnly { get; internal set; }

        /// <summary>True for a shared parameter; those added by name are not shared.</summary>
        public bool IsShared { get; internal set; }
    }
}
