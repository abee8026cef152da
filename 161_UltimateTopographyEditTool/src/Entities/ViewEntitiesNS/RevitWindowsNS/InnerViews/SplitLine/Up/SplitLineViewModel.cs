/*
 * View model for the split-line settings panel: it holds an offset typed in display length units,
 * which mode it is in (relative or absolute), the elevation reference chosen from a grouped list,
 * and the draw mode. Two offsets are kept side by side, and the text box shows whichever one the
 * current mode uses. Each edit of the text is parsed back into that stored value. A change of
 * reference re-expresses the stored absolute value against the new base. Draw-mode changes and the
 * insert command set a post action on the shared current state and then issue Esc through the key
 * presser, and the caller reads the outcome back through the getters.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ElevationTypeElementsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.SplitLine;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SplitLine.Up
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

    internal class SplitLineViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Offset used in relative mode, stored exactly as parsed from the text.
        /// </summary>
        private double _relativeOffset;
        /// <summary>
        /// Absolute offset stored as displayed value + selected base elevation − internal origin
        /// elevation, so it does not depend on which reference is selected.
        /// </summary>
        private double _absoluteOffset;
        /// <summary>
        /// Base elevation of the internal-origin item, read once in the constructor.
        /// </summary>
        private readonly double _internalOriginElevation;

        private Autodesk.Revit.DB.Document _document;
        private System.Windows.Media.SolidColorBrush _textBoxBrush;
        private UltimateTopographyEditTool.Common.EnumsNS.SplitLineMode _splitLineMode;
        private string _offsetStringString;
        private System.Windows.Data.ListCollectionView _elevationTypeItems;
        private ElevationTypeElement _selectedElevationTypeElement;
        private UltimateTopographyEditTool.Common.EnumsNS.SplitLineDrawMode _splitLineDrawMode;
        private bool _interpolate;

        private readonly IUnitsConverter _unitsConvarter;
        private bool _isComboboxActive;
        private readonly IPressKey _pressKey;
        private readonly ICurrentState _currentState;
        /// <summary>
        /// Draw mode before the latest change, kept for GetPreviousSplitLineDrawingMode.
        /// </summary>
        private UltimateTopographyEditTool.Common.EnumsNS.SplitLineDrawMode _previousSplitLineDrawMode;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged == null)
            {
                return;
            }

            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public SplitLineViewModel(Autodesk.Revit.DB.Document document, SplitLineInitialSettings initialSettings)
        {
            Document = document;
            _unitsConvarter = IoCContainer.ResolveMain<IUnitsConverter>();
            _pressKey = IoCContainer.ResolveMain<IPressKey>();
            _currentState = IoCContainer.ResolveMain<ICurrentState>();
            // The items must exist before the internal origin elevation and the selection are read
            // from them.
            ElevationTypeItems = CreateItems();
            _internalOriginElevation = GetInternalOriginPointElevation();
            _relativeOffset = initialSettings.RelativeOffset;
            _absoluteOffset = initialSettings.AbsoluteOffset;
            // OffsetString is still null here, so the selection setter's recalculation returns
            // early and the text is first filled by the SplitLineMode setter below.
            SelectedElevationTypeElement = GetSelectedElevationTypeElement(initialSettings);
            SplitLineMode = initialSettings.SplitLineMode;
            // Because this goes through the setter, building the view model already sets
            // PostAction to Drawing and sends Esc.
            SplitLineDrawMode = initialSettings.SplitLineDrawMode;
            Interpolate = false;
        }

        /// <summary>
        /// Picks the saved reference. For a level it tries the saved level id, then any level, then
        /// the internal origin. For other types it takes the first valid item of that type, or else
        /// the internal origin. The result is null only if none of these exist.
        /// </summary>
        private ElevationTypeElement GetSelectedElevationTypeElement(SplitLineInitialSettings initialSettings)
        {
            var elevationType = initialSettings.ElevationType;

            if (elevationType.Equals(ElevationType.Level))
            {
                return ElevationTypeItems.Cast<ElevationTypeElement>().FirstOrDefault(x => x.ElevationType.Equals(ElevationType.Level) && x.CorrespondedElemId.Equals(new ElementId(initialSettings.SelectedLevelIdIntegerValue)))
                       ?? ElevationTypeItems.Cast<ElevationTypeElement>().FirstOrDefault(x => x.ElevationType.Equals(ElevationType.Level))
                       ?? ElevationTypeItems.Cast<ElevationTypeElement>().FirstOrDefault(x => x.ElevationType.Equals(ElevationType.InternalOrigin));
            }

            return ElevationTypeItems.Cast<ElevationTypeElement>().Where(x => x.IsValid).FirstOrDefault(x => x.ElevationType.Equals(initialSettings.ElevationType)) 
                   ?? ElevationTypeItems.Cast<ElevationTypeElement>().FirstOrDefault(x => x.ElevationType.Equals(ElevationType.InternalOrigin));
        }

        /// <summary>
        /// Returns 0.0 when the list has no internal-origin item, so absolute conversions then use
        /// only the selected base.
        /// </summary>
        private double GetInternalOriginPointElevation()
        {
            var internalOriginLevelElement = ElevationTypeItems.Cast<ElevationTypeElement>().FirstOrDefault(x => x.ElevationType.Equals(ElevationType.InternalOrigin));

            if (internalOriginLevelElement is null)
            {
                return 0.0;
            }

            return internalOriginLevelElement.BaseElevation;
        }

        /// <summary>
        /// Items of type None are left out, and the view is grouped by IsValid so valid and invalid
        /// references appear under separate headers.
        /// </summary>
        private System.Windows.Data.ListCollectionView CreateItems()
        {
            var elevationTypeElementsManager = IoCContainer.ResolveMain<IElevationTypeElementsManager>();
            var collection = new System.Windows.Data.ListCollectionView(elevationTypeElementsManager.GetElements().Where(x => x.ElevationType.Equals(ElevationType.None) is false).ToList());

            collection.GroupDescriptions?.Add(new System.Windows.Data.PropertyGroupDescription("IsValid"));

            return collection;
        }

        private string ConvertToString(double value)
        {
            return _unitsConvarter.Format(value, InternalUnitType.Length);
        }

        public Autodesk.Revit.DB.Document Document
        {
            get => _document;
            set
            {
                _document = value;
                OnPropertyChanged();
            }
        }

        public System.Windows.Media.SolidColorBrush TextBoxBrush
        {
            get => _textBoxBrush;
            set
            {
                _textBoxBrush = value;
                OnPropertyChanged();
            }
        }

        public UltimateTopographyEditTool.Common.EnumsNS.SplitLineMode SplitLineMode
        {
            get => _splitLineMode;
            set
            {
                _splitLineMode = value;
                OnPropertyChanged();
                var splitLineMode = SplitLineMode;
                // The reference combobox is enabled only in absolute mode.
                IsComboboxActive = splitLineMode.Equals(SplitLineMode.Absolute);
                // Rewrites the text for the new mode. The OffsetString setter then parses it back
                // into that mode's stored field, so the stored value becomes the parsed form of
                // the formatted text.
                ResetOffsetValueAccordingToMode();
            }
        }

        private void ResetOffsetValueAccordingToMode()
        {
            var splitLine = SplitLineMode;
            switch (splitLine)
            {
                case SplitLineMode.Relative:
                    SetAlongSurfaceValue();
                    break;
                case SplitLineMode.Absolute:
                    SetAbsoluteValue();
                    break;
                default:
                    // Only Relative and Absolute are handled, and any other enum value throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Inverse of SetNewValueForAbsolute: with stored 11, base 10 and internal origin 2, the
        /// text shows 11 − 10 + 2 = 3.
        /// </summary>
        private void SetAbsoluteValue()
        {
            // The ?? applies to the whole sum, so with no selected element the shown offset is 0.
            var offset = _absoluteOffset - SelectedElevationTypeElement?.BaseElevation + _internalOriginElevation ?? 0;
            OffsetString = ConvertToString(offset);
        }

        private void SetAlongSurfaceValue()
        {
            OffsetString = ConvertToString(_relativeOffset);
        }


        public string OffsetString
        {
            get => _offsetStringString;
            set
            {
                _offsetStringString = value;
                // Text that does not parse only turns the box red and leaves the stored offsets
                // unchanged.
                var isValid = IsDouble(OffsetString, out var doubleValue);
                TextBoxBrush = isValid ? ViewColors.ValidBrush : ViewColors.InvalidBrush;
                
                if (isValid)
                {
                    SetNewDoubleValueForOffset(doubleValue);
                }

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sends a parsed value to the offset field of the current mode.
        /// </summary>
        private void SetNewDoubleValueForOffset(double newValue)
        {
            var splitLineMode = SplitLineMode;
            switch (splitLineMode)
            {
                case SplitLineMode.Relative:
                    SetNewValueForRelative(newValue);
                    break;
                case SplitLineMode.Absolute:
                    SetNewValueForAbsolute(newValue);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SetNewValueForAbsolute(double newValue)
        {
            // Typing 3 with base 10 and internal origin 2 stores 3 + 10 − 2 = 11. With no selected
            // element the ?? covers the whole sum, and 0 is stored.
            _absoluteOffset = newValue + SelectedElevationTypeElement?.BaseElevation - _internalOriginElevation ?? 0;
        }

        private void SetNewValueForRelative(double newValue)
        {
            _relativeOffset = newValue;
        }

        /// <summary>
        /// Null text counts as unparsable and yields 0. Otherwise the units converter decides the
        /// result, reading the text as a length in display units.
        /// </summary>
        private bool IsDouble(string? offsetString, out double value)
        {
            if (offsetString is null)
            {
                value = 0;
                return false;
            }
            return _unitsConvarter.Parse(offsetString, InternalUnitType.Length, out value);
        }

        public System.Windows.Data.ListCollectionView ElevationTypeItems
        {
            get => _elevationTypeItems;
            set
            {
                _elevationTypeItems = value;
                OnPropertyChanged();
            }
        }
        public ElevationTypeElement? SelectedElevationTypeElement
        {
            get => _selectedElevationTypeElement;
            set
            {
                _selectedElevationTypeElement = value;
                OnPropertyChanged();
                // Keeps the stored absolute elevation fixed and changes only how it is shown
                // against the new base.
                RecalculateOfssetValue();
            }
        }
        /// <summary>
        /// Does nothing while the current text is unparsable or nothing is selected. Otherwise it
        /// formats the stored absolute offset relative to the new base: stored 11 with a new base
        /// of 5 and internal origin 2 gives 8. Setting OffsetString then parses that text back into
        /// the stored field.
        /// </summary>
        private void RecalculateOfssetValue()
        {
            var offsetString = IsDouble(OffsetString, out var doubleValue);

            if (offsetString is false || SelectedElevationTypeElement is null)
            {
                return;
            }
            var offset = _absoluteOffset - SelectedElevationTypeElement.BaseElevation + _internalOriginElevation;
            OffsetString = ConvertToString(offset);
        }

        public UltimateTopographyEditTool.Common.EnumsNS.SplitLineDrawMode SplitLineDrawMode
        {
            get => _splitLineDrawMode;
            set
            {
                // The old mode is saved before the field is overwritten.
                _previousSplitLineDrawMode = SplitLineDrawMode;
                // PostAction is set before Esc is sent, so whatever handles the Esc already sees
                // Drawing.
                _currentState.PostAction = PostAction.Drawing;
                _splitLineDrawMode = value;
                OnPropertyChanged();
                _pressKey.Esc();
            }
        }

        public bool Interpolate
        {
            get => _interpolate;
            set
            {
                _interpolate = value;
                OnPropertyChanged();
            }
        }

        public bool IsComboboxActive
        {
            get => _isComboboxActive;
            set
            {
                _isComboboxActive = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns the stored field for the current mode, so the value is never null even though
        /// the return type allows it.
        /// </summary>
        public double? GetOffsetValue()
        {
            return SplitLineMode.Equals(SplitLineMode.Absolute) ? _absoluteOffset : _relativeOffset;
        }

        public UltimateTopographyEditTool.Common.EnumsNS.SplitLineDrawMode GetPreviousSplitLineDrawingMode()
        {
            return _previousSplitLineDrawMode;
        }

        /// <summary>
        /// Each read of this property builds a new command object.
        /// </summary>
        public RelayCommand InsertSplitLinesCommand => new RelayCommand(InsertSplitLines);

        /// <summary>
        /// Marks the current state as Final before sending Esc, in the same order the draw-mode
        /// setter uses.
        /// </summary>
        private void InsertSplitLines(object obj)
        {
            _currentState.PostAction = PostAction.Final;
            _pressKey.Esc();
        }

        /// <summary>
        /// Snapshots the current choices for reuse as initial settings. It reads the selected
        /// element's type and id value, so a selection must exist when this is called.
        /// </summary>
        public SplitLineInitialSettings GetSplitLineInitialSettings()
        {
            return new SplitLineInitialSettings(_absoluteOffset, _relativeOffset, SplitLineMode, SelectedElevationTypeElement.ElevationType, SelectedElevationTypeElement.CorrespondedElemId.Value, SplitLineDrawMode);
        }
    }
}
