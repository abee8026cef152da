// Stand-in for the host (Revit API): the definition of a parameter held by the document, built-in or not.
namespace Autodesk.Revit.DB
{
    public class InternalDefinition : Definition
    {
        public InternalDefinition(string name, BuiltInParameter builtInParameter = BuiltInParameter.INVALID, ForgeTypeId dataType = null)
        {
            Name = name;
            BuiltInParameter = builtInParameter;
            _dataType = dataType;
        }

        public BuiltInParameter BuiltInParameter { get; }

        private readonly ForgeTypeId _dataType;

        /// <summary>The spec it was made with, if any.</summary>
        public override ForgeTypeId GetDataType() => _dataType ?? base.GetDataType();

        /// <summary>The group the parameter shows under (its group's type id).</summary>
        public ForgeTypeId GetGroupTypeId() => GroupTypeId ??
            new ForgeTypeId(ParameterGroup == BuiltInParameterGroup.INVALID ? string.Empty : "autodesk.parameter.group:" + ParameterGroup.ToString().Replace("PG_", string.Empty).ToLowerInvariant() + "-1.0.0");

        public void SetGroupTypeId(ForgeTypeId groupTypeId) => GroupTypeId = groupTypeId;

        /// <summary>The type of the parameter's values (its data type).</summary>
        public ForgeTypeId GetTypeId() => GetDataType();

        /// <summary>The id of the element that holds the definition (invalid for a built-in one).</summary>
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
    }
}
