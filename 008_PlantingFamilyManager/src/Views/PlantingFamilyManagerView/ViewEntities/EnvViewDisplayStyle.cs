using Autodesk.Revit.DB;
using System.ComponentModel;
using System.Windows;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    /// <summary>
    /// Представляет собой вспомогательную структуру применяемую для заполнения элементов формы перечнями вариантов графического 
    /// отображения видов и их графических отображений.
    /// </summary>
    public class EnvViewDisplayStyle : INotifyPropertyChanged
    {
        DataTemplate styleImage;
        string uiName;
        DisplayStyle systemName;


        /// <summary>
        /// Конструктор без параметров.
        /// </summary>
        public EnvViewDisplayStyle()
        {
        }
               

        /// <summary>
        /// Системное имя графического отображения вида.
        /// </summary>
        public DisplayStyle SystemName
        {
            // The getter returns the stored DisplayStyle. Until a value is set, it holds the
            // enum's default value.
            get { return systemName; }
            set
            {
                systemName = value;
                OnPropertyChanged(nameof(SystemName));
            }
        }


        /// <summary>
        /// Отображаемое имя варианта графического отображения вида.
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
        /// Графическое обозначение условного отображения вида.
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
        /// Возвращает глубокую копию графического отображения вида.
        /// </summary>
        /// <returns>Копия графического отображения вида.</returns>
        public EnvViewDisplayStyle Clone()
        {
            // The copy is filled in through the setters. A freshly created object has no
            // subscribers, so the raised events reach no one.
            EnvViewDisplayStyle result = new EnvViewDisplayStyle();

            result.SystemName = this.SystemName;
            result.UIName = this.UIName;
            // The DataTemplate reference is shared between the source and the copy. Only the
            // wrapper itself is new.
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
