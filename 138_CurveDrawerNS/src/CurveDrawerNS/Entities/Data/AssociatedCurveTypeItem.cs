namespace CurveDrawerNS.Entities.Data
{
    using System.Diagnostics;
    using System.ComponentModel;
    using CurveDrawerNS.Misc;

    /// <summary>
    /// Curve type item of the dropdown.
    /// </summary>
    public class AssociatedCurveTypeItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Name as "Spiral" for the dropdown.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name = string.Empty;
        /// <summary>
        /// Curve Type enum.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AssociatedSpiralType _curveType = AssociatedSpiralType.Various;
        /// <summary>
        /// Displayed in the dropdown or not.
        /// </summary>
        private bool _isVisible = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssociatedCurveTypeItem"/> class.
        /// </summary>
        /// <param name="name">Name as "Spiral" for the dropdown.</param>
        public AssociatedCurveTypeItem(string name, AssociatedSpiralType curveType)
        {
            // Setting through the properties raises no change event, since only IsVisible
            // notifies.
            Name = name;
            CurveType = curveType;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property that changes its value.</param>
        protected virtual void OnPropertyChanged(string propertyName) =>
          PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Gets or sets the name as "Spiral".
        /// </summary>
        public string Name { get => _name; set => _name = value; }

        /// <summary>
        /// Gets or sets curve type enum.
        /// </summary>
        public AssociatedSpiralType CurveType { get => _curveType; set => _curveType = value;}

        /// <summary>
        /// Gets or sets displayed in the dropdown or not.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                // Notifies only on a real change, so repeated assignments of the same value do not
                // trigger a refresh.
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        /// <summary>
        /// IsVisible is not copied: a clone is always visible, even when cloned from the hidden
        /// "Various" entry.
        /// </summary>
        public AssociatedCurveTypeItem Clone()
        {
            return new AssociatedCurveTypeItem(Name, CurveType);
        }
    }
}
