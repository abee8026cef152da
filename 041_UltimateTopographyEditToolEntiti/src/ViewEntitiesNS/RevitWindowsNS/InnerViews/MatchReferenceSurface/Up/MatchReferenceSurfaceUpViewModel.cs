/*
 * View model for a window that sets a height offset and a point count for matching a reference
 * surface, raising PropertyChanged so that bound controls refresh. Offset text is parsed and
 * formatted as an elevation by a units converter taken from the IoC container, and each edit
 * recolours the input brush. The commands do not do the work themselves: they write a PostAction
 * to the shared ICurrentState, and Apply or Cancel then close the window so that the caller can
 * act on that choice.
 */
using System.ComponentModel;
using Autodesk.Revit.DB;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.MatchReferenceSurface.Up
{
    partial class MatchReferenceSurfaceUpViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber that detaches between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null) return;

            handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public MatchReferenceSurfaceUpViewModel(Document document)
        {
            Document = document;

            // The converter must be resolved before HeightOffsetString is assigned, because that
            // setter parses the text through _unitsConverter. The assignment also sets the initial
            // brush and apply state from the formatted default offset.
            _unitsConverter = IoCContainer.ResolveMain<IUnitsConverter>();
            HeightOffsetString = _unitsConverter.Format(
                VisualisationManagerNS.IsogypsData.DEFAULT_MATCH_REFERENCE_SURFACE_HEIGHT_OFFSET,
                InternalUnitType.ElevationType);
        }

        /// <summary>
        /// Each read builds a new command instance. A null argument is allowed and simply skips
        /// closing.
        /// </summary>
        public RelayCommand<ICloseable> CancelCommand
        {
            get { return new RelayCommand<ICloseable>(Cancel); }
        }

        public RelayCommand<ICloseable> ApplyCommand
        {
            get { return new RelayCommand<ICloseable>(Apply); }
        }

        private void Apply(ICloseable obj)
        {
            // Apply only records the action for the caller to perform once the window closes.
            IoCContainer.ResolveMain<ICurrentState>().PostAction = PostAction.ApplyMatchReferenceSurface;
            if (obj != null) obj.Close();
        }

        private void Cancel(ICloseable obj)
        {
            // Cancel resets the action to Nothing, so closing leaves no pending work.
            IoCContainer.ResolveMain<ICurrentState>().PostAction = PostAction.Nothing;
            if (obj != null) obj.Close();
        }

        public RelayCommand ChangeOffsetCommand
        {
            get { return new RelayCommand(ChangeElevation, null); }
        }

        private void ChangeElevation(object obj)
        {
            // This switches to picking points: the action is recorded, an Esc key press is sent,
            // and then this window is marked as the sender of that Esc.
            IoCContainer.ResolveMain<ICurrentState>().PostAction = PostAction.SelectMatchReferenceSurfaceElementPoints;
            IoCContainer.ResolveMain<PressKeyNS.IPressKey>().Esc();
            IoCContainer.ResolveMain<ICurrentState>().EscSender = EscSender.MatchReferenceSurfaceUpWindow;
        }

        public MatchReferenceSurfaceType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged();
            }
        }

        public Document Document
        {
            get { return _document; }
            set
            {
                _document = value;
                OnPropertyChanged();
            }
        }

        public int PointsCount
        {
            get { return _pointsCount; }
            set
            {
                _pointsCount = value;
                // A new count changes whether Apply can be used, so it is checked before listeners
                // are notified.
                CheckIsApplyEnabled();
                OnPropertyChanged();
            }
        }

        public string HeightOffsetString
        {
            get { return _heightOffsetString; }
            set
            {
                // The raw text is stored even when it is invalid; only the brush and the apply
                // state reflect whether it parses.
                _heightOffsetString = value;
                bool textValid = IsTextValid();
                HeightOffsetBrush = textValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
                CheckIsApplyEnabled();
                OnPropertyChanged();
            }
        }

        private bool IsTextValid()
        {
            double temp;
            // Only the parse result matters here, so the parsed number is discarded.
            return _unitsConverter.Parse(HeightOffsetString, InternalUnitType.ElevationType, out temp);
        }

        public SolidColorBrush HeightOffsetBrush
        {
            get { return _heightOffsetBrush; }
            set
            {
                _heightOffsetBrush = value;
                OnPropertyChanged();
            }
        }

        public double GetMatchReferenceSurfaceHeightOffset()
        {
            double parseRes;
            bool parse = _unitsConverter.Parse(HeightOffsetString, InternalUnitType.ElevationType, out parseRes);
            // If the text fails to parse, for example "abc", the default offset is returned rather
            // than an error, even while the brush shows the input as invalid.
            return parse ? parseRes : VisualisationManagerNS.IsogypsData.DEFAULT_MATCH_REFERENCE_SURFACE_HEIGHT_OFFSET;
        }

        public bool IsApplyEnabled
        {
            get { return _isApplyEnabled; }
            set
            {
                _isApplyEnabled = value;
                OnPropertyChanged();
            }
        }

        private MatchReferenceSurfaceType _type;
        private Document _document;
        private int _pointsCount;
        private string _heightOffsetString;
        private SolidColorBrush _heightOffsetBrush;
        readonly IUnitsConverter _unitsConverter;
        private bool _isApplyEnabled;
    }
}
