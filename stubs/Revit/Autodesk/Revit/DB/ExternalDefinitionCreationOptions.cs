// Stand-in for the host (Revit API): the options a shared parameter definition is created with.
using System;
namespace Autodesk.Revit.DB
{
    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType)
        {
            Name = name;
            DataType = dataType;
        }

        /// <summary>The form of hosts before 2023: the parameter type is held as its spec.</summary>
        public ExternalDefinitionCreationOptions(string name, ParameterType parameterType) : this(name, parameterType == ParameterType.Text ? SpecTypeId.String.Text : new ForgeTypeId())
        {
        }
        public ForgeTypeId DataType { get; }
        public string Description { get; set; } = string.Empty;
        public Guid GUID { get; set; } = Guid.NewGuid();
        public bool HideWhenNoValue { get; set; }
        public string Name { get; }
        public bool UserModifiable { get; set; } = true;
        public bool Visible { get; set; } = true;
    }
}
