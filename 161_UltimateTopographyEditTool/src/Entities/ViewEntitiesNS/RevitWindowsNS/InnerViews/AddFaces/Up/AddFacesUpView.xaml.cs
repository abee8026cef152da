/*
 * Holds the view and view model for adding faces upward: a density snapped to slider stops, an
 * elevation offset kept as text, and a mode. The view model starts from a FromFaceInitialSettings,
 * with the elevation formatted in decimal feet. Elevation text is stored exactly as typed. Each
 * change checks it again and switches a brush between valid and invalid colours.
 * GetAddFacesProperties and GetSettings parse the text once more when read. A density change, or
 * the height-offset command with valid text, sets the shared CurrentState post action to
 * RePickObjects and sends an Esc key press.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Microsoft.Xaml.Behaviors;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using static UltimateTopographyEditTool.IoC.IoCContainer;
using UltimateTopographyEditTool.Properties;
using UserControl=System.Windows.Controls.UserControl;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Up
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    public partial class AddFacesUpView : UserControl
    {
        public AddFacesUpView()
        {
            _ = new DefaultTriggerAttribute(typeof(System.Windows.Trigger), typeof(TriggerBase), null);
            InitializeComponent();
        }
    }

    internal partial class AddFacesUpViewModel : INotifyPropertyChanged
    {
        private Document _document;
        private double _density;
        private string _addElevation;
        private SolidColorBrush _textBoxBrush;
        private AddFaceMode _addFaceMode;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // A density this near a slider stop snaps onto it; changes under the compare tolerance are
        // the same value posted again.
        private const double RoundingTolerance = 0.01;
        private const double CompareTolerance = 1e-9;

        /// <summary>
        /// These are the slider stops that RoundValue snaps a density onto.
        /// </summary>
        private readonly IList<double> _tickValues = new List<double>()
        {
            0, 0.25, 0.5
        };

        public AddFacesUpViewModel(Document document, FromFaceInitialSettings initialSettings)
        {
            Document = document;
            AddElevation = UnitsConverter.Format(initialSettings.AddElevation, InternalUnitType.DECIMAL_FEET);
            // The field starts at 0, so this assignment goes through the setter, notifies and also
            // runs SendEsc during construction.
            Density = 0.25;
            AddFaceMode = initialSettings.Mode;
        }

        public Document Document
        {
            get => _document;
            set
            {
                _document = value;
                OnPropertyChanged();
            }
        }

        public double Density
        {
            get => _density;
            set
            {
                // The check compares against the incoming value before rounding. With the field at
                // 0.5, a value of 0.505 still passes, is rounded back to 0.5 and posts Esc again.
                if (CompareValues(_density, value))
                {
                    return;
                }

                // For example, 0.505 is 0.005 from the stop 0.5, which is under the rounding
                // tolerance, so 0.5 is stored. A value of 0.3 is not near any stop and is kept as
                // is.
                _density = RoundValue(value);
                OnPropertyChanged();
                SendEsc();
            }
        }
        private double RoundValue(double value)
        {
            // The Any check is needed because 0 is itself a stop. If FirstOrDefault returned its
            // default of 0, that result could not tell "no match" apart from "matched 0".
            var isValid = _tickValues.Any(x => Math.Abs(x - value) < RoundingTolerance);
            if (!isValid)
            {
                return value;
            }

            return _tickValues.FirstOrDefault(x => Math.Abs(x - value) < RoundingTolerance);
        }

        private bool CompareValues(double density, double value)
        {
            return Math.Abs(density - value) < CompareTolerance;
        }

        public string AddElevation
        {
            get => _addElevation;
            set
            {
                // Text that does not parse is still stored. Only the brush shows that it is
                // invalid.
                _addElevation = value;
                var isValid = UnitsConverter.Parse(_addElevation, InternalUnitType.DECIMAL_FEET, out _);
                TextBoxBrush = isValid
                    ? ViewColors.ValidBrush
                    : ViewColors.InvalidBrush;

                OnPropertyChanged();
            }
        }
        
        private void SendEsc()
        {
            UltimateTopographyEditTool.IoC.IoCContainer.CurrentState.PostAction = PostAction.RePickObjects;
            PressKey.Esc();
        }

        public SolidColorBrush TextBoxBrush
        {
            get => _textBoxBrush;
            set
            {
                _textBoxBrush = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns AddFaceProperties.Invalid() when the elevation text does not parse in decimal
        /// feet.
        /// </summary>
        public AddFaceProperties GetAddFacesProperties()
        {
            var isValid = UnitsConverter.Parse(AddElevation, InternalUnitType.DECIMAL_FEET, out double value);
            if (!isValid)
            {
                return AddFaceProperties.Invalid();
            }

            return new AddFaceProperties(Density, value);
        }

        /// <summary>
        /// A new RelayCommand is created on every read of this property.
        /// </summary>
        public RelayCommand HeightOffsetCommand => new(HeightOffset);

        private void HeightOffset(object obj)
        {
            // The parsed value is discarded. Parsing only decides whether Esc is sent.
            var isValid = UnitsConverter.Parse(AddElevation, InternalUnitType.DECIMAL_FEET, out var value);
            if (isValid)
            {
                SendEsc();
            }
        }

        public void SetDensity(double value)
        {
            // Writes the field directly, with no rounding and no Esc. The notification is raised
            // under the name "UDensity".
            _density = value;
            OnPropertyChanged("UDensity");
        }

        public AddFaceMode AddFaceMode
        {
            get => _addFaceMode;
            set
            {
                _addFaceMode = value;
                OnPropertyChanged();
            }
        }

        public FromFaceInitialSettings GetSettings()
        {
            var isElevationValid = UnitsConverter.Parse(AddElevation, InternalUnitType.DECIMAL_FEET, out var elevation);

            // Unparsable elevation text falls back to 0 in the returned settings.
            return new FromFaceInitialSettings(isElevationValid ? elevation : 0, AddFaceMode);
        }
    }
}
