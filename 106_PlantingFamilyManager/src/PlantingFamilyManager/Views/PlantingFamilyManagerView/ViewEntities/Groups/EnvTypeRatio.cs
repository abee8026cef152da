/*
 * Holds one row of a planting group: a plant type with its ratio, percent share, spacing and
 * derived density, raising PropertyChanged so a bound view stays in step. Choosing a new real type
 * resets spacing from the group's placing method and clears the percent, while choosing a
 * placeholder zeroes the ratio, spacing and percent. Each stored spacing change, or any spacing
 * assignment while the force flag is set, recomputes Density from the spacing and the group's
 * placing method. Setting Density in turn derives DensityAccuracy as a power of ten. The row reads
 * the group's placing method and grid size and the document's elements, but changes neither.
 */
using PlantingFamilyManager.Main;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Common;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using PlacingMethod = DisperseElementsNew.Common.PlacingMethod;
using GroupNameLogicType = DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses.GroupNameLogicType;

namespace PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.Groups
{
    public class EnvTypeRatio : INotifyPropertyChanged
    {
        /// <summary>
        /// The owning group, fixed at construction; its PlacingMethod and GridSize steer spacing
        /// and density.
        /// </summary>
        private readonly EnvPlantingGroup _group;
        private Document _doc;
        /// <summary>
        /// Force flag: while true, the Spacing setter recalculates density even when the new
        /// spacing counts as unchanged. It is read and written through GetForceDensityUpdate and
        /// SetForceDensityUpdate.
        /// </summary>
        private bool _updateUI;
        private EnvPlantingFamilySymbol _type;
        private int _ratioAmount;
        private double _ratioPercent;
        private double _spacing;
        private string _spacingText;
        private double _density;
        private string _densityText;
        /// <summary>
        /// Power of ten matching the magnitude of the density; see the Density setter.
        /// </summary>
        private double _densityAccuracy;

        public EnvTypeRatio(EnvPlantingGroup group, Document doc)
        {
            // Doc is set through its property, so PropertyChanged is raised, though nothing can be
            // subscribed yet.
            Doc = doc;
            _group = group;
        }

        public EnvPlantingGroup Group => _group;

        public Document Doc
        {
            get => _doc;
            set 
            { 
                _doc = value;
                OnPropertyChanged();
            }
        }

        public EnvPlantingFamilySymbol Type
        {
            get => _type;
            set
            {
                // Null and the current type are ignored, so reassigning the same type never resets
                // spacing or percent.
                if (value == null || _type == value)
                {
                    return;
                }
                // True only on the first assignment, when no type was held yet; that first real
                // type keeps whatever spacing and percent the row already has.
                bool wasPlaceholder = _type == null;
                _type = value;
                OnPropertyChanged();
                if (!value.IsPlaceholder)
                {
                    if (!wasPlaceholder)
                    {
                        // Dense placing takes the spacing from the family symbol's size, with
                        // 3.2808398950131235 when the id does not resolve to a FamilySymbol; other
                        // methods use the group's grid size.
                        if (_group.PlacingMethod.RealName == PlacingMethod.Dense)
                        {
                            var symbol = _doc.GetElement(_type.Id) as FamilySymbol;

                            Spacing = (symbol != null) ? symbol.GetFamilySymbolSize() : 3.2808398950131235;
                        }
                        else
                        {
                            Spacing = _group.GridSize;
                        }
                        // A newly chosen type starts with no share; going through EditablePercent
                        // also raises the percent notifications.
                        EditablePercent = 0;
                    }
                }
                else
                {
                    // Written to the field because the RatioAmount setter ignores values while the
                    // type is a placeholder; EditablePercent has no such check, so it can be
                    // cleared through its setter.
                    _ratioAmount = 0;
                    OnPropertyChanged(nameof(RatioAmount));
                    Spacing = 0;
                    EditablePercent = 0;
                }
            }
        }
        public int RatioAmount
        {
            get => _ratioAmount;
            set
            {
                // Placeholder rows keep their ratio; the Type setter clears it directly.
                if (_type.IsPlaceholder)
                {
                    return;
                }
                if (_ratioAmount == value)
                {
                    return;
                }
                _ratioAmount = value;
                OnPropertyChanged();
            }
        }
        public double RatioPercent
        {
            get => _ratioPercent;
            set
            {
                if (_type.IsPlaceholder)
                {
                    return;
                }
                // Differences under 0.000001 count as equal and raise nothing.
                if (Math.Abs(_ratioPercent - value) < 0.000001)
                {
                    return;
                }
  
                _ratioPercent = value;
                OnPropertyChanged();
                // Both derived views of the percent are refreshed along with it.
                OnPropertyChanged(nameof(EditablePercent));
                OnPropertyChanged(nameof(EditablePercentTextForBinding));
            }
        }
        public double EditablePercent
        {
            // Math.Round rounds halves to even, so 32.5 shows as 32 and 33.5 as 34.
            get => Math.Round(_ratioPercent);
            set
            {
                // The new value is compared with the rounded percent, not the stored one: with
                // 33.4 stored, setting 33 changes nothing and 33.4 is kept, while 34 replaces it.
                // The raw value is stored, so a fractional input survives in RatioPercent.
                double rounded = Math.Round(_ratioPercent);
                if (Math.Abs(rounded - value) < 0.000001)
                {
                    return;
                }
                _ratioPercent = value;
                OnPropertyChanged(nameof(RatioPercent));
                OnPropertyChanged(nameof(EditablePercent));
                OnPropertyChanged(nameof(EditablePercentTextForBinding));
            }
        }
        public string EditablePercentTextForBinding
        {
            // A zero percent shows as empty text; other values use the invariant culture, so 25
            // gives "25". The setter discards any input.
            get => EditablePercent != 0 ? EditablePercent.ToString(CultureInfo.InvariantCulture) : string.Empty;
            set { /* Don't do anything, it just for a binding */ }
        }
        public double Spacing
        {
            get => _spacing;
            set
            {
                // isNum marks the new value as the same spacing: within 0.000001 of the old one,
                // or reported stable by GeometryUtils.IsRoundTripStable with tolerance 0.01 in
                // this document. Such a value is not stored and raises nothing.
                bool isNum = false;

                if (Math.Abs(_spacing - value) < 0.000001)
                    isNum = true;

                if (!isNum)
                    if (GeometryUtils.IsRoundTripStable(value, _spacing, _doc, 0.01))
                        isNum = true;

                if (!isNum)
                {
                    _spacing = value;
                    OnPropertyChanged();
                }

                // Density follows each stored change; with the force flag set it is also
                // recomputed for an unchanged spacing.
                if (_updateUI || !isNum)
                { UpdateDensity(); }
            }
        }
        public string SpacingText
        {
            get => _spacingText;
            set
            {
                _spacingText = value;
                OnPropertyChanged();
            }
        }
        public double Density
        {
            get => _density;
            set
            {
                if (Math.Abs(_density - value) < 0.000001)
                    return;

                // The value is scaled by 10.76391041671 and its decimal order taken: 0.05 gives
                // about 0.538, log10 about -0.27, floor -1, so DensityAccuracy is 0.1; 0.5 gives
                // 5.38 and accuracy 1. A density of 0 gives an accuracy of 0. The accuracy is set
                // before Density itself changes.
                double densityInSqrF = value * 10.76391041671;
                double order = Math.Floor(Math.Log10(densityInSqrF));
                DensityAccuracy = Math.Pow(10, order);

                _density = value;
                OnPropertyChanged();
            }
        }
        public string DensityText
        {
            get => _densityText;
            set
            {
                _densityText = value;
                OnPropertyChanged();
            }
        }
        public double DensityAccuracy
        {
            get => _densityAccuracy;
            set
            {
                _densityAccuracy = value;
                OnPropertyChanged();
            }
        }
        internal bool GetForceDensityUpdate()
        {
            return _updateUI;
        }
        internal void SetForceDensityUpdate(bool value)
        {
            _updateUI = value;
        }
        /// <summary>
        /// Density is zero for a missing or placeholder type, or for a spacing of zero or less.
        /// Rectangular placing uses one plant per spacing squared; every other method multiplies
        /// that by 1.16, so a spacing of 2 gives 0.25 rectangular and 0.29 otherwise. The result
        /// goes through the Density setter, which also updates DensityAccuracy.
        /// </summary>
        public void UpdateDensity()
        {
            if (_type == null || _type.IsPlaceholder)
            {
                Density = 0;
            }
            else
            {
                if (_spacing <= 0)
                {
                    Density = 0;
                }
                else
                {
                    var placingMethod = _group.PlacingMethod.RealName;
                    double density;
                    if (placingMethod == PlacingMethod.Rectangular)
                    {
                        density = 1 / (_spacing * _spacing);
                    }
                    else
                    {
                        density = 1.16 / (_spacing * _spacing);
                    }
                    Density = density;
                }
            }
        }
        /// <summary>The row's share as the whole percent the screen shows.</summary>
        public int Percent => (int)EditablePercent;

        /// <summary>The row's whole-number ratio (RatioAmount).</summary>
        public int Amount => RatioAmount;

        private bool _isVisible = true;

        /// <summary>Whether the row's plants are shown in the group's preview.</summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value) return;
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        private bool _isPreviewEnabled = true;

        /// <summary>Whether the row takes part in the preview at all.</summary>
        public bool IsPreviewEnabled
        {
            get => _isPreviewEnabled;
            set
            {
                if (_isPreviewEnabled == value) return;
                _isPreviewEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Which value the row gives its plant by: a SpaceOrDensity, as its number.</summary>
        public int SpacingOrDensity { get; set; } = (int)SpaceOrDensity.SpacingMm;

        /// <summary>The row's value of that kind (spacing or density), as the number the parameter texts are formatted from.</summary>
        public string SpacingOrDensityText => (SpacingOrDensity == (int)SpaceOrDensity.DensityPerHa ? Density : Spacing).ToString();

        /// <summary>A copy of the row for the same group: its type, ratio, spacing and density.</summary>
        public EnvTypeRatio Clone() => new EnvTypeRatio(_group, _doc)
        {
            _type = _type,
            _ratioAmount = _ratioAmount,
            _ratioPercent = _ratioPercent,
            _spacing = _spacing,
            _spacingText = _spacingText,
            _density = _density,
            _densityText = _densityText,
            _densityAccuracy = _densityAccuracy,
            _isVisible = _isVisible,
            _isPreviewEnabled = _isPreviewEnabled,
            SpacingOrDensity = SpacingOrDensity
        };

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the calling property's name; setters that also announce
            // other properties pass those names explicitly.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
