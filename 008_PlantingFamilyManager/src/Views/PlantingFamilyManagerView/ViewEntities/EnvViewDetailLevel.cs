using Autodesk.Revit.DB;
using System.ComponentModel;
using System.Windows;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    /// <summary>
    /// Представляет собой вспомогательную структуру применяемую для заполнения элементов формы перечнями вариантов деталиров вида и их
    /// графических отображений.
    /// </summary>
    public class EnvViewDetailLevel : INotifyPropertyChanged
    {
        DataTemplate styleImage;
        string uiName;
        ViewDetailLevel systemName;


        /// <summary>
        /// Конструктор без параметров.
        /// </summary>
        public EnvViewDetailLevel()
        {
        }
               

        /// <summary>
        /// Системное имя детализации вида, т.е. одно из трех - Coarse, Medium, Fine.
        /// </summary>
        public ViewDetailLevel SystemName
        {
            // The getter returns the enum field as stored. With the parameterless constructor and
            // no setter call, it holds the enum's default value.
            get { return systemName; }
            set
            {
                systemName = value;
                OnPropertyChanged(nameof(SystemName));
            }
        }


        /// <summary>
        /// Отобрадаемое имя варианта детализации вида.
        /// </summary>
        public string UIName
        {
            get { return uiName; }
            set
            {
                uiName = value;
                OnPropertyChanged(nameof(UIName));
            }
        }


        /// <summary>
        /// Графическое отображение детализации вида.
        /// </summary>
        public DataTemplate StyleImage
        {
            get { return styleImage; }
            set
            {
                styleImage = value;
                OnPropertyChanged(nameof(StyleImage));
            }
        }


        /// <summary>
        /// Возвращает глубокую копию детализации вида.
        /// </summary>
        /// <returns>Копия детализации вида.</returns>
        public EnvViewDetailLevel Clone()
        {
            // The copy is filled in through the setters, so it raises events. A new object has no
            // subscribers yet, so nobody receives them.
            EnvViewDetailLevel result = new EnvViewDetailLevel();

            result.SystemName = this.SystemName;
            result.UIName = this.UIName;
            // The same DataTemplate instance is shared with the source. Only the wrapper object is
            // new.
            result.StyleImage = this.StyleImage;

            return result;
        }



        /// <summary>
        /// Событие, возникающее при изменении свойств объекта.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
