/*
 * Backs the upward add-faces panel: the view loads its XAML, and the view model holds the surface
 * density, the elevation text and the face mode that the panel binds to. Density is snapped to the
 * tick list. Elevation text is re-parsed as metric on every set, on every read and on the command,
 * so invalid text is kept but turns the box's brush red. Changing density, or running the
 * height-offset command with valid text, clears the current post action and presses Esc.
 */
using Autodesk.Revit.DB;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;
using Application = System.Windows.Application;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Up
{
    public partial class AddFacesUpView
    {
        public AddFacesUpView()
        {
            // Builds a DefaultTriggerAttribute from the behaviors library's Trigger and
            // TriggerBase types before the XAML loads; the instance itself is discarded.
            new DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase));
            InitializeComponent();
        }
    }

    internal class AddFacesUpViewModel : INotifyPropertyChanged
    {
        private readonly IList<double> _tickValues = new List<double>
        {
            50, //0.5 m
            100, //1 m
            150, //1.5 m
        };

        /// <summary>
        /// Assigning Density through its setter here changes it from 0 to 100, so building the view
        /// model already sends Esc. Setting AddElevation also sets the initial brush.
        /// </summary>
        public AddFacesUpViewModel(Document document, FromFaceInitialSettings initialSettings)
        {
            Document = document;
            Density = 100;
            AddFaceMode = initialSettings.Mode;
            AddElevation = IoCContainer.UnitsConverter.Format(initialSettings.AddElevation, InternalUnitType.Metric);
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
                // The check uses the unrounded value, so 120 against a current 100 passes, snaps
                // back to 100, and still notifies and sends Esc.
                if (CompareValues(_density, value)) return;

                _density = RoundValue(value);
                OnPropertyChanged();
                SendEsc();
            }
        }
        /// <summary>
        /// Keeps a value that matches a tick within 1e-8, otherwise returns the nearest tick: 120
        /// has distances 70, 20 and 30, so it gives 100. OrderBy is stable, so a tie such as 75
        /// picks the earlier tick, 50.
        /// </summary>
        private double RoundValue(double value)
        {
            return _tickValues.Any(x => Math.Abs(x - value) < 1e-8) ? value : _tickValues.OrderBy(x => Math.Abs(x - value)).FirstOrDefault();
        }
        private bool CompareValues(double density, double value)
        {
            return Math.Abs(density - value) < 1e-5;
        }

        public string AddElevation
        {
            get => _addElevation;
            set
            {
                // The text is stored even when it does not parse; only the brush records whether
                // it is valid.
                _addElevation = value;
                var isElevationValid = IoCContainer.UnitsConverter.Parse(_addElevation, InternalUnitType.Metric, out _);
                TextBoxBrush = isElevationValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
                OnPropertyChanged();
            }
        }
        private void SendEsc()
        {
            // The post action is cleared before the Esc key press is issued.
            IoCContainer.CurrentState.PostAction = PostAction.Nothing;
            IoCContainer.PressKey.Esc();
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
        public AddFaceProperties GetAddFacesProperties()
        {
            var addElevationParsed = IoCContainer.UnitsConverter.Parse(AddElevation, InternalUnitType.Metric, out var addElevationParsedDouble);
            // Invalid text yields AddFaceProperties.Invalid() instead of a value.
            return addElevationParsed == false ? AddFaceProperties.Invalid() : new AddFaceProperties(Density, addElevationParsedDouble);
        }
        /// <summary>
        /// Each read of this property returns a new RelayCommand.
        /// </summary>
        public RelayCommand HeightOffsetCommand => new(HeightOffset);
        private void HeightOffset(object obj)
        {
            var isParsedElevation = IoCContainer.UnitsConverter.Parse(AddElevation, InternalUnitType.Metric,
                out var addElevationParsed);

            // Esc is sent only when the elevation text parses as metric.
            if(!isParsedElevation) return;

            SendEsc();
        }
        /// <summary>
        /// Bypasses rounding and SendEsc: the value is stored as given and only the Density change
        /// notification is raised.
        /// </summary>
        public void SetDensity(double value)
        {
            _density = value;
            OnPropertyChanged(nameof(Density));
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
            var isAddElevationRead = IoCContainer.UnitsConverter.Parse(AddElevation, InternalUnitType.Metric, out var addElevation);
            // Falls back to 50 when the elevation text does not parse.
            return new FromFaceInitialSettings(isAddElevationRead ? addElevation : 50, AddFaceMode);
        }
        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private Document _document;
        private double _density;
        private string _addElevation;
        private SolidColorBrush _textBoxBrush;
        private AddFaceMode _addFaceMode;
    }
}
