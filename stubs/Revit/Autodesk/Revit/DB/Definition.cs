// Stand-in for the host (Revit API): the definition (name) of a parameter.
namespace Autodesk.Revit.DB
{
    public abstract class Definition
    {
        /// <summary>The spec of the parameter's values (none unless the definition says).</summary>
        public virtual ForgeTypeId GetDataType() => new ForgeTypeId();

        /// <summary>The group the parameter is shown in, as a group id (none unless the definition says).</summary>
        public ForgeTypeId GetGroupTypeId() => GroupTypeId ?? new ForgeTypeId();

        /// <summary>Stand-in only: the group id the parameter was made with.</summary>
        internal ForgeTypeId GroupTypeId { get; set; }

        public virtual string Name { get; protected set; }

        /// <summary>The group the parameter is shown in (none unless the definition says).</summary>
        public BuiltInParameterGroup ParameterGroup { get; set; } = BuiltInParameterGroup.INVALID;

        public UnitType UnitType => GetDataType().Equals(SpecTypeId.Length) ? UnitType.UT_Length : UnitType.UT_Undefined;
    }
}
