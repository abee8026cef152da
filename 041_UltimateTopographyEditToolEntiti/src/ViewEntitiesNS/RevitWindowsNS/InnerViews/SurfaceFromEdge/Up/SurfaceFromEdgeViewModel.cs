/*
 * View model for the surface-from-edge options: selection mode, chain selection, whether contours
 * in a topography can be selected, and a height offset typed as text. The constructor loads these
 * from a FromEdgeInitialSettings, and GetSettings packs the current values back into a new one.
 * Option and IsChain changes, and the two commands, talk to the running tool through the shared
 * IoCContainer.CurrentState and a simulated Esc key press. The Esc is sent only after the relevant
 * state field is written, so the code that reacts to it can read why it was sent.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Up
{
    internal class SurfaceFromEdgeViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// True only while the constructor applies the initial settings, so that the Option and
        /// IsChain setters skip the Esc press during construction.
        /// </summary>
        private bool _isInit;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private Document _document;
        public Document Document
        {
            get
            {
                return _document;
            }
            set
            {
                _document = value;
                OnPropertyChanged(nameof(Document));
            }
        }

        private bool _areContoursInTopoSelectable;
        public bool AreContoursInTopoSelectable
        {
            get
            {
                return _areContoursInTopoSelectable;
            }
            set
            {
                _areContoursInTopoSelectable = value;
                OnPropertyChanged(nameof(AreContoursInTopoSelectable));
            }
        }

        private SurfaceFromEdgeSelectionMode _option;
        public SurfaceFromEdgeSelectionMode Option
        {
            get
            {
                return _option;
            }
            set
            {
                _option = value;

                // Outside construction, a mode change records AnotherProblem as the Esc cause in
                // shared state and then presses Esc, so whatever is waiting on that key can read
                // the reason.
                if (!_isInit)
                {
                    IoCContainer.CurrentState.EscSender = EscSender.AnotherProblem;
                    IoCContainer.PressKey.Esc();
                };

                OnPropertyChanged(nameof(Option));
            }
        }

        private Autodesk.Revit.DB.Visibility _relativeElevationVisibility;
        public Autodesk.Revit.DB.Visibility RelativeElevationVisibility
        {
            get
            {
                return _relativeElevationVisibility;
            }
            set
            {
                _relativeElevationVisibility = value;
                OnPropertyChanged(nameof(RelativeElevationVisibility));
            }
        }


        private string _heightOffset;
        public string HeightOffset
        {
            get
            {
                return _heightOffset;
            }
            set
            {
                _heightOffset = value;

                // The text is stored even when it does not parse; only the brush shows validity,
                // and GetHeight and GetSettings read unparseable text as 0.
                bool isValid = IoCContainer.UnitsConverter.Parse(value, InternalUnitType.Length_Fractional_Inches, out double _);
                TextBoxColorBrush = isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;

                OnPropertyChanged(nameof(HeightOffset));
            }
        }

        private SolidColorBrush _textBoxColor;
        public SolidColorBrush TextBoxColorBrush
        {
            get
            {
                return _textBoxColor;
            }
            set
            {
                _textBoxColor = value;
                OnPropertyChanged(nameof(TextBoxColorBrush));
            }
        }

        private bool _isChain;
        public bool IsChain
        {
            get
            {
                return _isChain;
            }
            set
            {
                _isChain = value;
                // Same rule as Option: after construction, a change records the Esc cause and then
                // sends Esc.
                if (!_isInit)
                {
                    IoCContainer.CurrentState.EscSender = EscSender.AnotherProblem;
                    IoCContainer.PressKey.Esc();
                };

                OnPropertyChanged(nameof(IsChain));
            }
        }

        public SurfaceFromEdgeViewModel(Autodesk.Revit.DB.Document document, FromEdgeInitialSettings initialSettings)
        {
            Document = document;

            // Must be set before the assignments below; otherwise assigning IsChain and Option
            // would send Esc while the view model is still being built.
            _isInit = true;

            // Goes through the HeightOffset setter, so TextBoxColorBrush also gets its first value
            // here.
            SetInitialHeightOffset(initialSettings);
            IsChain = initialSettings.IsChain;

            Option = initialSettings.SelectionMode;
            AreContoursInTopoSelectable = initialSettings.AreContoursInTopoSelectable;

            _isInit = false;
        }

        private void SetInitialHeightOffset(FromEdgeInitialSettings initialSettings)
        {
            // The stored number becomes display text in fractional inches, the same unit that
            // every Parse call in this class uses to read it back.
            HeightOffset = IoCContainer.UnitsConverter.Format(initialSettings.HeightOffset, InternalUnitType.Length_Fractional_Inches);
        }

        public double GetHeight()
        {
            bool isValid = IoCContainer.UnitsConverter.Parse(HeightOffset, InternalUnitType.Length_Fractional_Inches, out double height);

            // Unparseable text gives 0 rather than an error, so callers can't tell an invalid
            // entry from a real zero offset.
            if (!isValid)
                return 0;
            else
                return height;
        }

        /// <summary>
        /// Each get builds a new RelayCommand around Insert; the command does no validation.
        /// </summary>
        public RelayCommand InsertCommand
        {
            get
            {
                return new RelayCommand(Insert);
            }
        }

        public RelayCommand HeightOffsetCommand
        {
            get
            {
                return new RelayCommand(MakeHeightOffset);
            }
        }

        private void MakeHeightOffset(object obj)
        {
            // With invalid text the command does nothing: no PostAction is set and no Esc is sent,
            // and the red brush is the only feedback.
            bool isValid = IoCContainer.UnitsConverter.Parse(HeightOffset, InternalUnitType.Length_Fractional_Inches, out double _);

            if (!isValid)
                return;

            // PostAction has to be written before the Esc, because the Esc is what hands control
            // to the code that acts on it.
            IoCContainer.CurrentState.PostAction = PostAction.SetHeightOffset;
            IoCContainer.PressKey.Esc();
        }

        private void Insert(object obj)
        {
            IoCContainer.CurrentState.PostAction = PostAction.Insert;
            IoCContainer.PressKey.Esc();
        }

        public FromEdgeInitialSettings GetSettings()
        {
            bool isValid = IoCContainer.UnitsConverter.Parse(HeightOffset, InternalUnitType.Length_Fractional_Inches, out double height);

            // Uses the same fallback as GetHeight, so invalid text is saved as an offset of 0.
            double heightOffset = isValid ? height : 0;
            return new FromEdgeInitialSettings(Option, AreContoursInTopoSelectable, IsChain, heightOffset);
        }
    }
}
