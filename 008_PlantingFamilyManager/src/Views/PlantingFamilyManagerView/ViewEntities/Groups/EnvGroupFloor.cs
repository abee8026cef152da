using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System;
using System.ComponentModel;
using System.Windows;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups
{
    /// <summary>
    /// Представляет собой вспомогательную структуру применяемую для первоначального заполнения списка групп уровней пространственного 
    /// окружения в Окружении ПМ! после корректного запуска программы и для дальнейшей работы в ходе предметного просмотра
    /// посадки.
    /// </summary>
    public class EnvGroupFloor : INotifyPropertyChanged
    {
        string name;
        ElementId _floorId;
        BuiltInCategory _category;
        /// <summary>
        /// This field is read-only from outside. It is filled only by the BuiltInCategoryName
        /// setter, or directly in CreateNone.
        /// </summary>
        string categoryName;


        /// <summary>
        /// Конструктор без параметров.
        /// </summary>
        public EnvGroupFloor()
        {
        }



        /// <summary>
        /// Id основной сущности класса, выбранный пользователем для создания группы.
        /// </summary>
        public ElementId Id
        {
            get
            {
                return _floorId;
            }

            set
            {
                _floorId = value;
                NotifyPropertyChanged(nameof(Id));
            }
        }


        /// <summary>
        /// Отображаемое имя группирующего уровня простанственного окружения.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }


        /// <summary>
        /// Название категории уровня пространственного окружения.
        /// </summary>
        public string CategoryName
        {
            get { return categoryName; }
        }


        /// <summary>
        /// Перечисление встроенной категории уровня пространственного окружения.
        /// </summary>
        public BuiltInCategory BuiltInCategoryName
        {
            get { return _category; }
            set
            {
                _category = value;
                // The default enum value is treated as "no category". In that case the label is
                // not looked up and any earlier CategoryName is kept unchanged.
                bool isBic = (default(BuiltInCategory) != _category);

                if (isBic)
                {
                    categoryName = LabelUtils.GetLabelFor(_category);
                }

                // CategoryName is raised as well, because it is derived from this setter.
                NotifyPropertyChanged(nameof(BuiltInCategoryName));
                NotifyPropertyChanged(nameof(CategoryName));
            }
        }


        /// <summary>
        /// Указывает, является ли объект EnvGroupFloor элементом выбора None.
        /// </summary>
        bool _isNone = false;
        /// <summary>
        /// The None entry is marked explicitly and also carries InvalidElementId as its Id.
        /// </summary>
        public bool IsNone
        { get { return _isNone; } set { _isNone = value; NotifyPropertyChanged(nameof(IsNone)); } }


        /// <summary>
        /// Создает экземпляр None для элементов выбора уровней пространственного окружения.
        /// </summary>
        /// <returns>Экземпляр None для элементов выбора уровней пространственного окружения.</returns>
        public static EnvGroupFloor CreateNone()
        {
            // categoryName is written directly to an empty string here. That bypasses the category
            // setter and leaves BuiltInCategoryName at its default value.
            EnvGroupFloor obj = new EnvGroupFloor()
            {
                Name = Language.GetFunctionLocalName(LocalFunctionStringKeyType.C377DPF),
                Id = ElementId.InvalidElementId,
                categoryName = string.Empty,
                IsNone = true
            };

            // Because the field was set without the setter, CategoryName must be announced
            // explicitly for bindings to pick it up.
            obj.RepeatNotifyPropertyChanged();

            return obj;
        }


        /// <summary>
        /// Повторное оповещение об изменении названия категории.
        /// </summary>
        internal void RepeatNotifyPropertyChanged()
        {
            NotifyPropertyChanged(nameof(CategoryName));
        }



        /// <summary>
        /// Определяет равенство объектов по ID.
        /// </summary>
        /// <param name="obj">Объект, для которого ищется совпадение по ID.</param>
        /// <returns>True/False.</returns>
        public override bool Equals(object obj)
        {
            // Only objects of exactly the same runtime type compare equal. Any null argument
            // returns false.
            if ((obj == null) || !this.GetType().Equals(obj.GetType()))
            {
                return false;
            }
            else
            {
                EnvGroupFloor p = (EnvGroupFloor)obj;
                // Equality depends only on Id. Two entries with the same Id match even if their
                // names or categories differ, and every entry with InvalidElementId matches the
                // None entry.
                return Id == p.Id;
            }
        }


        /// <summary>
        /// Возвращает хэш ID объекта.
        /// </summary>
        /// <returns>Хэш ID объекта.</returns>
        public override int GetHashCode()
        {
            // Hashing uses Id alone, which keeps it consistent with Equals. Id must be set before
            // the object is used as a key.
            int hash = Id.GetHashCode();

            return hash;
        }


        /// <summary>
        /// Возвращает глубокую копию объекта.
        /// </summary>
        /// <returns>Копия объекта.</returns>
        public EnvGroupFloor Clone()
        {
            // The category is copied through its setter, so the clone's CategoryName is recomputed
            // from BuiltInCategoryName rather than copied.
            EnvGroupFloor clone = new EnvGroupFloor()
            {
                Name = Name,
                Id = Id,
                BuiltInCategoryName = BuiltInCategoryName,
                IsNone = IsNone
            };

            return clone;
        }



        /// <summary>
        /// Событие, возникающее при изменении свойств объекта.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Возвращает UniqueId уровня, привязанного к Revit-модели.
        /// </summary>
        /// <param name="doc">Документ.</param>
        /// <returns>UniqueId уровня, привязанного к Revit-модели.</returns>
        internal string GetUniqueId(Document doc)
        {
            string result = string.Empty;
            // None entries, and entries whose Id is null or invalid, yield an empty string instead
            // of querying the document.
            bool isValid = (!IsNone && this.Id != null && this.Id != ElementId.InvalidElementId);

            if (isValid)
            {
                // This step relies on doc.GetElement finding an element for this Id in the given
                // document.
                result = doc.GetElement(this.Id).UniqueId;
            }

            return result;
        }
    }
}
