/*
 * Bindable entry for a plan view that holds its id, name, selection flag, type name, level
 * elevation and a sort value. ViewId, Name and IsSelected raise PropertyChanged, while ViewType,
 * BaseLevelElevation and SortRatio change without notice. GetTypeNameIfExists reads the active
 * document to append the view type's name to Name.
 */
using Autodesk.Revit.DB;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TreeAreaOutline.Entities
{
    public class EnvRevitView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private ElementId _viewId;
        private string _name;
        private bool _isSelected = false;
        private int _sortRatio = 0;

        public EnvRevitView() { }

        public ElementId ViewId
        {
            get
            {
                ElementId result = _viewId;
                return result;
            }
            set
            {
                _viewId = value;
                OnPropertyChanged(nameof(ViewId));
            }
        }

        public string Name
        {
            get
            {
                string result = _name;
                return result;
            }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsSelected
        {
            get
            {
                bool result = _isSelected;
                return result;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// The name of the view's type.
        /// </summary>
        public string ViewType { get; set; }

        /// <summary>
        /// The elevation of the plan's level.
        /// </summary>
        public double BaseLevelElevation { get; set; }

        /// <summary>
        /// Starts at 0 and raises no PropertyChanged when set.
        /// </summary>
        public int SortRatio
        {
            get { return _sortRatio; }
            set { _sortRatio = value; }
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void GetTypeNameIfExists(Document activeDoc)
        {
            // Each guard stops quietly and leaves Name untouched: an invalid id, a view missing
            // from the document, a view without a type, or a type element that cannot be found.
            if (ViewId != ElementId.InvalidElementId)
            {
                Element view = activeDoc.GetElement(ViewId);
                if (view != null)
                {
                    ElementId typeId = view.GetTypeId();
                    if (typeId != ElementId.InvalidElementId)
                    {
                        Element viewType = activeDoc.GetElement(typeId);
                        if (viewType != null)
                        {
                            // The suffix goes onto whatever Name already holds, so a second call
                            // adds it again: "Level 1" becomes "Level 1 (Floor Plan)", then "Level
                            // 1 (Floor Plan) (Floor Plan)". Setting Name also raises
                            // PropertyChanged.
                            Name = Name + " (" + viewType.Name + ")";
                        }
                    }
                }
            }
        }
    }
}
