using Autodesk.Revit.DB;


namespace FilledRegionMy.Common
{
    /// <summary>
    /// Класс, содержащий данные о параметре
    /// </summary>
    public class ParamDefinition
    {
        /// <summary>
        /// Holds everything needed to create and bind one shared parameter: name, user editability,
        /// instance or type binding, and data type.
        /// </summary>
        public ParamDefinition(
            string name, 
            bool isModifiable,
            BindingType bindingType,
            ForgeTypeId parameterType)
        {
            // Name must match the name stored in the shared parameter file, because status
            // recovery searches parameters by this name.
            Name = name;
            IsModifiable = isModifiable;
            BindingType = bindingType;
            ParameterType = parameterType;
        }

        /// <summary>
        /// Имя параметра
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Можно ли изменять параметр
        /// </summary>
        public bool IsModifiable { get; set; }

        /// <summary>
        /// Тип параметра - по типу или по экземпляру
        /// </summary>
        public BindingType BindingType { get; set; }

        /// <summary>
        /// Тип данных параметра
        /// </summary>
        public ForgeTypeId ParameterType { get; set; }
    }
}
