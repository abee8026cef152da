using System.ComponentModel;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups
{
    /// <summary>
    /// Представляет собой шаблон сущности, выступающей в роли группирующих факторов и используемую для формирования списков
    /// секций и параметров производных характеристик групп планов для представления в элементах управления выбора с опциями.
    /// Обертка над свойством сущности для выбора и формирования заголовка под именем колонки с параметром.
    /// </summary>
    public class DisplayItem<T> : INotifyPropertyChanged
    {
        /// <summary>
        /// Конструктор без параметров.
        /// </summary>
        public DisplayItem() : base()
        {
        }
        /// <summary>
        /// The text shown in selection controls is stored separately from the wrapped value, so the
        /// two can differ.
        /// </summary>
        private string DisplayItem_;



        /// <summary>
        /// Formatted name for display.
        /// </summary>
        public string DisplayName
        {
            get { return DisplayItem_; }
            set
            {
                DisplayItem_ = value;
                DisplayItem_Changed(nameof(DisplayName));
            }
        }
        /// <summary>
        /// The wrapped value of type T. For reference types it stays null until set.
        /// </summary>
        private T currentName_;



        /// <summary>
        /// Base entity property.
        /// </summary>
        public T RealName
        {
            get { return currentName_; }
            set
            {
                // The setter always raises PropertyChanged under the name RealName, even when the
                // value is unchanged.
                currentName_ = value;
                DisplayItem_Changed(nameof(RealName));
            }
        }


        /// <summary>
        /// The null-conditional call skips notification when nothing has subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        void DisplayItem_Changed(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
