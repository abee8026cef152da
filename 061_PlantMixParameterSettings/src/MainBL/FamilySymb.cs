/*
 * Describes a family type for display: name, id, family and type names, unique id and category.
 * Only BuiltInCategoryName raises PropertyChanged; the other setters assign silently, so a bound
 * view refreshes only when the category changes. Setting the category also fills the read-only
 * CategoryName with that category's label.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace PlantMixParameterSettings.MainBL
{
    public class FamilySymb : INotifyPropertyChanged
    {
        private string _name;
        private ElementId _id;
        private string _familyName;
        private string _familySymbol;
        private string _uniqueId;
        private string _categoryName;
        private BuiltInCategory _builtInCategoryName;

        public FamilySymb()
        {
            // Strings start empty and the id starts as InvalidElementId, so these values are never
            // null before being set; _categoryName alone starts null.
            _name = string.Empty;
            _id = ElementId.InvalidElementId;
            _familyName = string.Empty;
            _familySymbol = string.Empty;
            _uniqueId = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public ElementId Id
        {
            get => _id;
            set => _id = value;
        }

        public string FamilyName
        {
            get => _familyName;
            set => _familyName = value;
        }

        public string FamilySymbol
        {
            get => _familySymbol;
            set => _familySymbol = value;
        }
        public string UniqueId
        {
            get => _uniqueId;
            set => _uniqueId = value;
        }

        public string CategoryName => _categoryName;

        public BuiltInCategory BuiltInCategoryName
        {
            get => _builtInCategoryName;
            set
            {
                _builtInCategoryName = value;
                // A value of zero skips the label lookup and leaves CategoryName unchanged, but
                // both change events still fire.
                if ((long)_builtInCategoryName != 0)
                { 
                    try
                    {
                        // If no label can be found, the enum member name is used instead, for
                        // example OST_Walls.
                        _categoryName = LabelUtils.GetLabelFor(_builtInCategoryName);
                    }
                    catch
                    {
                        _categoryName = _builtInCategoryName.ToString();
                    }
                }

                // CategoryName has no setter of its own, so it is announced here as well to let
                // bindings to it refresh.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BuiltInCategoryName"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CategoryName"));

            }
        }
    }
}
