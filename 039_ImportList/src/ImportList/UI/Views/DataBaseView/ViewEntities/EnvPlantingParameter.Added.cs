using Autodesk.Revit.DB;
using ImportList.Common;

namespace ImportList.UI.Views.DataBaseView.ViewEntities
{
    // The flags that the import's views and helpers read of a row, which 039's EnvPlantingParameter lacks.
    public partial class EnvPlantingParameter
    {
        /// <summary>
        /// A row that a column can be mapped to without duplicating the type: the type's own
        /// parameters and the placement coordinates (X, Y, Z); an instance parameter is not one.
        /// </summary>
        public bool IsType => EnvParameterType != EnvParameterType.InstanceParameter;

        /// <summary>
        /// The placement coordinates (X, Y, Z), the only rows a topography is made from.
        /// </summary>
        public bool IsStructuralFraming => EnvParameterType == EnvParameterType.CoordinateParameter;

        /// <summary>
        /// A parameter of the host itself (a built-in one), not one the family or the project adds.
        /// </summary>
        public bool IsBuiltIn => BuiltInParameter != BuiltInParameter.INVALID && BuiltInParameter != default(BuiltInParameter);

        /// <summary>
        /// A parameter of the planting family (its type's, its instances' or the coordinates), not a
        /// row made by name only.
        /// </summary>
        public bool IsPlanting => EnvParameterType != EnvParameterType.None;
    }
}
