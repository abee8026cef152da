using Autodesk.Revit.DB;
using System.ComponentModel;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities
{
    /// <summary>
    /// Представляет собой вспомогательную структуру, используемую для заполнения ComboBox материалов, из которого можно выбрать
    /// материал.
    /// </summary>
    public class EnvUIMaterial : INotifyPropertyChanged
    {
        string name;
        ElementId id;


        /// <summary>
        /// Конструктор без параметров.
        /// </summary>
        public EnvUIMaterial()
        {
        }


        public ElementId Id
        {
            get { return id; }
            set
            {
                // The setter always notifies, even when the value does not change, so bound
                // controls refresh each time.
                id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Возвращает копию материала.
        /// </summary>
        /// <returns>Копия материала.</returns>
        public EnvUIMaterial Clone()
        {
            // The clone's fields are written directly rather than through the properties, so the
            // copy raises no PropertyChanged events. The ElementId reference is shared with the
            // source, not duplicated.
            EnvUIMaterial clone = new EnvUIMaterial()
            {
                id = this.Id,
                name = this.Name
            };

            return clone;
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
