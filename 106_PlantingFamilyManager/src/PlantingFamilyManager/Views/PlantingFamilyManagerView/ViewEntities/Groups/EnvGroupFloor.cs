/*
 * Bindable entry for a level, holding a name, an element id, a category whose label is derived
 * from it, and an IsNone flag that marks a placeholder entry. Equality and hashing use Id alone,
 * so the entries CreateNone returns, which all carry InvalidElementId, compare equal to one
 * another. GetUniqueIdIn turns the id into the element's UniqueId in a given document and gives an
 * empty string for the placeholder.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups
{
    /// <summary>
    /// 用于记录标高的参数值
    /// 支持环境恢复
    /// </summary>
    public class EnvGroupFloor : INotifyPropertyChanged
    {
        private string name;

        public string Name
        {
            get { return name; }
            set 
            {
                name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        private ElementId id;

        public ElementId Id
        {
            get { return id; }
            set 
            {
                id = value;
                RaisePropertyChanged(nameof(Id));
            }
        }

        private string categoryName;

        public string CategoryName
        {
            // There is no setter: the value comes from BuiltInCategoryName or from CreateNone.
            get { return categoryName; }
        }

        private BuiltInCategory builtInCategoryName;

        public BuiltInCategory BuiltInCategoryName
        {
            get { return builtInCategoryName; }
            set 
            {
                builtInCategoryName = value;
                // For the default enum value the label is left as it was (null on a new object),
                // yet both notifications still fire.
                if (builtInCategoryName != default(BuiltInCategory))
                {
                    this.categoryName = LabelUtils.GetLabelFor(builtInCategoryName);
                }
                RaisePropertyChanged(nameof(BuiltInCategoryName));
                RaisePropertyChanged(nameof(CategoryName));
            }
        }

        private bool isNone = false;

        public bool IsNone
        {
            get { return isNone; }
            set 
            {
                isNone = value;
                RaisePropertyChanged(nameof(IsNone));
            }
        }

        public static EnvGroupFloor CreateNone()
        {
            EnvGroupFloor envGroupFloor = new EnvGroupFloor
            {
                Name = LocalizationHelper.Translate("UIHint_NONE"),
                Id = ElementId.InvalidElementId,
                categoryName = string.Empty,
                IsNone = true,
            };
            // categoryName was written to the field, which raises nothing, so this sends the
            // CategoryName notice by hand.
            envGroupFloor.NotifyDerivedChanged();
            return envGroupFloor;
        }

        internal void NotifyDerivedChanged()
        {
            RaisePropertyChanged(nameof(CategoryName));
        }

        public override bool Equals(object obj)
        {
            if (obj == null||this.GetType() != obj.GetType()) return false;
            EnvGroupFloor other = (EnvGroupFloor)obj;
            // Name, category and IsNone are ignored, so two entries with the same Id are equal.
            return this.Id == other.Id;
        }

        public override int GetHashCode()
        {
            // The hash matches Equals; changing Id while the entry sits in a hash set or serves as
            // a dictionary key makes it unfindable.
            return this.Id.GetHashCode();
        }

        public EnvGroupFloor Clone()
        {
            // The category label is recomputed through the setter rather than copied, so a clone
            // of a CreateNone entry has a null CategoryName, not an empty string.
            EnvGroupFloor clone = new EnvGroupFloor()
            {
                Name = this.Name,
                Id = this.Id,
                BuiltInCategoryName = this.BuiltInCategoryName,
                IsNone = this.IsNone
            };
            return clone;
        }

        #region 属性通知相关

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// 获取标高的UniqueId
        /// </summary>
        /// <param name="doc">标高所在的Revit文档</param>
        internal string GetUniqueIdIn(Document doc)
        {
            string retString = string.Empty;
            if (!IsNone && Id != null && Id != ElementId.InvalidElementId)
            {
                // GetElement returns null when doc holds no element with this id, and reading
                // UniqueId then throws.
                retString = doc.GetElement(Id).UniqueId;
            }
            return retString;
        }
    }
}
