using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Up
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    /// <summary>
    /// View-model form the match ReferenceSurface Up choose window
    /// </summary>
    internal partial class MatchReferenceSurfaceUpViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Type tells whether the match ReferenceSurface the upper or the lower point
        /// </summary>
        private MatchReferenceSurfaceType _type;
        /// <summary>
        /// The document
        /// </summary>
        private Document _document;
        /// <summary>
        /// The amount of points
        /// </summary>
        private int _pointsCount;
        /// <summary>
        /// The height offset string
        /// </summary>
        private string _heightOffsetString;
        /// <summary>
        /// The height offset foreground color depending on validation rules
        /// </summary>
        private SolidColorBrush _heightOffsetBrush;
        private readonly IUnitsConverter _unitsConverter;
        /// <summary>
        /// Determines whether the "Apply" button is enabled
        /// </summary>
        private bool _isApplyEnabled;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The CallerMemberName default lets setters omit the name; the setters here still pass
            // nameof explicitly.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MatchReferenceSurfaceUpViewModel" /> class.
        /// </summary>
        /// <param name="document"></param>
        public MatchReferenceSurfaceUpViewModel(Document document)
        {
            Document = document;
            _unitsConverter = IoCContainer.ResolveMain<IUnitsConverter>();
            // Seeds the field with zero formatted in project length units, so the box starts valid
            // and the brush is set before the view binds.
            HeightOffsetString = _unitsConverter.Format(DoubleExtension.ZeroDouble, InternalUnitType.Length);
        }

        /// <summary>
        /// Represents the cancel button
        /// </summary>
        public RelayCommand<ICloseable> CancelCommand
        {
            // A new command is built on every get, so bindings that read this property more than
            // once get distinct instances.
            get { return new RelayCommand<ICloseable>(Cancel); }
        }

        /// <summary>
        /// Represents the find match reference surface height offset button
        /// </summary>
        public RelayCommand<ICloseable> ApplyCommand
        {
            get { return new RelayCommand<ICloseable>(Apply); }
        }

        /// <summary>
        /// Applies window changes and closes window
        /// </summary>
        private void Apply(ICloseable obj)
        {
            // The window only records the chosen action; the caller reads PostAction after the
            // window closes and does the matching itself.
            IoCContainer.ResolveMain<ICurrentState>().PostAction = PostAction.MatchReferenceSurface;
            // A null closeable leaves the window open but PostAction is still set.
            obj?.Close();
        }

        /// <summary>
        /// Cancel window changes and closes window
        /// </summary>
        private void Cancel(ICloseable obj)
        {
            // Resets PostAction so an earlier choice is not carried out after cancel.
            IoCContainer.ResolveMain<ICurrentState>().PostAction = PostAction.Nothing;
            obj?.Close();
        }

        /// <summary>
        /// Represents the SwitchElevation button
        /// </summary>
        public RelayCommand ChangeOffsetCommand
        {
            // A null second argument is passed, so this command carries no condition of its own.
            get { return new RelayCommand(ChangeElevation, null); }
        }
        private void ChangeElevation(object obj)
        {
            // PostAction and EscSender are set before the simulated Esc, so whatever handles that
            // key press can read which window sent it and what to do next.
            IoCContainer.ResolveMain<ICurrentState>().PostAction = PostAction.ChangeElevation;
            // The sender is tagged as the Down variant even though this is the Up view-model.
            IoCContainer.ResolveMain<ICurrentState>().EscSender = EscSender.MatchReferenceSurfaceDown;
            IoCContainer.ResolveMain<IPressKey>().Esc();
        }

        /// <summary>
        /// Gets or sets the Type
        /// </summary>
        public MatchReferenceSurfaceType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// Gets or sets the Document
        /// </summary>
        public Document Document
        {
            get { return _document; }
            set
            {
                _document = value;
                OnPropertyChanged(nameof(Document));
            }
        }

        /// <summary>
        /// Gets or sets the PointsCount
        /// </summary>
        public int PointsCount
        {
            get { return _pointsCount; }
            set
            {
                _pointsCount = value;
                // Apply availability is re-evaluated whenever the point count changes, not only
                // when the text changes.
                CheckIsApplyEnabled();
                OnPropertyChanged(nameof(PointsCount));
            }
        }

        /// <summary>
        /// Gets or sets the HeightOffsetString
        /// </summary>
        public string HeightOffsetString
        {
            get { return _heightOffsetString; }
            set
            {
                _heightOffsetString = value;
                // Validity comes from whether the text parses as a length; the value parsed here
                // is thrown away.
                bool isValid = IsTextValid();
                HeightOffsetBrush = isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
                OnPropertyChanged(nameof(HeightOffsetString));
                // Runs after the property notification, so bound views see the new text before
                // Apply availability is updated.
                CheckIsApplyEnabled();
            }
        }

        /// <summary>
        /// Apply needs points to match and an offset that parses as a length.
        /// </summary>
        private void CheckIsApplyEnabled()
        {
            IsApplyEnabled = PointsCount > 0 && IsTextValid();
        }

        private bool IsTextValid()
        {
            // Returns false on text the converter cannot parse; the value itself is read again in
            // GetMatchReferenceSurfaceHeightOffset.
            return _unitsConverter.Parse(HeightOffsetString, InternalUnitType.Length, out _);
        }

        /// <summary>
        /// Gets or sets the HeightOffsetBrush
        /// </summary>
        public SolidColorBrush HeightOffsetBrush
        {
            get { return _heightOffsetBrush; }
            set
            {
                _heightOffsetBrush = value;
                OnPropertyChanged(nameof(HeightOffsetBrush));
            }
        }

        /// <summary>
        /// Returns the offset in internal length units, or zero when the text does not parse, so
        /// callers never get an error for bad input.
        /// </summary>
        public double GetMatchReferenceSurfaceHeightOffset()
        {
            return _unitsConverter.Parse(HeightOffsetString, InternalUnitType.Length, out double offset)
                ? offset
                : DoubleExtension.ZeroDouble;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the "Apply" button is enabled
        /// </summary>
        public bool IsApplyEnabled
        {
            get { return _isApplyEnabled; }
            set
            {
                _isApplyEnabled = value;
                OnPropertyChanged(nameof(IsApplyEnabled));
            }
        }
    }
}
