/*
 * Holds one Revit view as a bindable item with its element id, display name, a selection flag and
 * a sort value. Setting ViewId, Name or IsSelected raises PropertyChanged so that bound lists
 * refresh. GetTypeNameIfExists looks the view up in a given document and appends its type name to
 * Name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace TreeAreaOutline.Entities
{
    public class EnvRevitView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        
        private ElementId _viewId;
        private string _name;
        private bool _isSelected;
        private int _sortRatio;

        public EnvRevitView()
        {

        }

        public ElementId ViewId
        {
            get => _viewId;
            set
            {
                _viewId = value;
                OnPropertyChanged(nameof(ViewId));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Unlike the other properties, setting SortRatio raises no PropertyChanged event.
        /// </summary>
        public int SortRatio { get => _sortRatio; set => _sortRatio = value; }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Appends " (TypeName)" to Name only when ViewId is valid, the view exists in activeDoc
        /// and its type id resolves to an element; otherwise Name is left as it was. Each call
        /// appends again, so calling it twice adds the suffix twice.
        /// </summary>
        public void GetTypeNameIfExists(Document activeDoc)
        {
            if (ViewId != ElementId.InvalidElementId)
            {
                var v = activeDoc.GetElement(ViewId);
                if (v != null)
                {
                    var typeId = v.GetTypeId();
                    if (typeId != ElementId.InvalidElementId)
                    {
                        var viewTypeEl = activeDoc.GetElement(typeId);
                        if (viewTypeEl != null)
                        {
                            Name += " (" + viewTypeEl.Name + ")";
                        }
                    }
                }
            }
        }

    }
}
