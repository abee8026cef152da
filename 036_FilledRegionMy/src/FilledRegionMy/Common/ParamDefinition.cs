/*
 * Plain holder for one shared parameter's name, user-editability, instance-or-type binding and
 * spec type, used as the values in Data.ParamDefinitions.
 */
using Autodesk.Revit.DB;

namespace FilledRegionMy.Common
{
    public class ParamDefinition
    {
        public ParamDefinition(string name,
                               bool isModifiable,
                               BindingType bindingType,
                               ForgeTypeId parameterType)
        {
            Name = name;
            IsModifiable = isModifiable;
            BindingType = bindingType;
            ParameterType = parameterType;
        }

        public string Name { get; set; }
        public bool IsModifiable { get; set; }
        public BindingType BindingType { get; set; }
        public ForgeTypeId ParameterType { get; set; }
    }
}
