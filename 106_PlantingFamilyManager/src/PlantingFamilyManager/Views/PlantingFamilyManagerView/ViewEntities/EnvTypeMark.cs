using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    /// <summary>
    /// 用于统一保存类型标记参数和其值的关系
    /// 支持环境恢复
    /// </summary>
    public class EnvTypeMark
    {
        /// <summary>
        /// Plain holder with no change notification. The screen is not told when TypeId or TypeMark
        /// is reassigned.
        /// </summary>
        private ElementId typeId;

        public ElementId TypeId
        {
            get { return typeId; }
            set { typeId = value; }
        }

        private string typeMark;

        public string TypeMark
        {
            get { return typeMark; }
            set { typeMark = value; }
        }

        /// <summary>Whether the type is of the planting category (the manager's own families).</summary>
        public bool IsPlantingFamily { get; set; }
    }
}
