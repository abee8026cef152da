using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    /// <summary>
    /// Представляет собой вспомогательную структуру применяемую для первоначального заполнения списка типоразмеров посадки
    /// в Окружении ПМ! после корректного запуска программы.
    /// </summary>
    public class EnvTypeMark
    {
        /// <summary>
        /// Конструктор без параметров!
        /// </summary> 
        public EnvTypeMark()
        {
        }


        /// <summary>
        /// Both properties start as null and are only filled in by the caller.
        /// </summary>
        public ElementId TypeId { get; set; } = null;

        public string TypeMark { get; set; } = null;

    }
}
