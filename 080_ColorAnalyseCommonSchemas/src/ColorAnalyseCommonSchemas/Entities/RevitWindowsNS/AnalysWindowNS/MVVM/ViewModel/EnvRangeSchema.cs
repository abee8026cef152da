/*
 * Holds one color analysis scheme: a list of boundary values that splits the value axis into
 * ranges, with one color and one visibility flag per range, and mirrors each range as an
 * EnvRangeElementNew. n boundary values produce n+1 elements, the first starting and the last
 * ending with a null limit. The schema subscribes to each element's events so that an edit on one
 * range is written back into Values, Colors and ValidList and pushed to the neighbouring range.
 * UpdateValues regenerates the boundaries from the creation rule (a count of ranges or a fixed
 * step), and colors come from an IColorPaletteProvider, which for a custom scheme interpolates
 * them from AnchorColors. GetPointsWithColor cuts a triangle along Z by the range limits into
 * colored triangles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.ColorAnalyseCreatorNS.PreliminaryShapesGrouperNS.ElevationPreliminaryShapesGrouperNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Misc;

namespace ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel
{
    /// <summary>
    /// Raises PropertyChanged only for Name; the other properties change without notification, and
    /// value edits are reported through the three Action events.
    /// </summary>
    public class EnvRangeSchema : INotifyPropertyChanged
    {
        private readonly AnalysType _analysType;

        public AnalysType AnalysType
        {
            get { return _analysType; }
        }

        /// <summary>
        /// Boundary values; element i ends at Values[i] and element i+1 starts there, so
        /// Values.Count is one less than the element count.
        /// </summary>
        private IList<double> _values;

        public IList<double> Values
        {
            get => _values;
            private set => _values = value;
        }
        
        /// <summary>
        /// One color per range, indexed like the elements, so it holds Values.Count + 1 entries.
        /// </summary>
        private IList<Color> _colors;

        public IList<Color> Colors
        {
            get => _colors;
            private set => _colors = value;
        }

        /// <summary>
        /// Palette that GetColorsFromColorsScheme interpolates from when the current color scheme
        /// is custom; its first and last entries follow the colors of the first and last ranges.
        /// </summary>
        private IList<Color> _anchorColors = new List<Color>();

        public IList<Color> AnchorColors
        {
            get => _anchorColors;
            private set => _anchorColors = value;
        }

        private readonly string _guid;

        /// <summary>
        /// Set once in the constructor, either from the given scheme guid or as a new Guid when
        /// none is given.
        /// </summary>
        public string Guid => _guid;
        
        private string _elevationBaseElementGuid;

        public string ElevationBaseElementGuid
        {
            get => _elevationBaseElementGuid;
            private set => _elevationBaseElementGuid = value;
        }
        
        private string _colorSchemeUniqueId;

        public string ColorSchemeUniqueId
        {
            get => _colorSchemeUniqueId;
            private set => _colorSchemeUniqueId = value;
        }
        
        private int _numberOfRanges;

        public int NumberOfRanges
        {
            get => _numberOfRanges;
            private set => _numberOfRanges = value;
        }

        private double _rangeStep;

        public double RangeStep
        {
            get => _rangeStep;
            private set => _rangeStep = value;
        }
        
        private SchemaCreationRule _schemaCreationRule;

        public SchemaCreationRule SchemaCreationRule
        {
            get => _schemaCreationRule;
            private set => _schemaCreationRule = value;
        }

        /// <summary>
        /// Passed to each element when it is built and updated for all of them by SetBaseElevation.
        /// </summary>
        private double _baseElevation;

        private readonly IColorPaletteProvider _appDependentValuesService;

        private Action _isValidHasChanged;
        /// <summary>
        /// Raised after any element's valid flag changes and ValidList has been updated.
        /// </summary>
        public event Action IsValidHasChanged
        {
            add { _isValidHasChanged += value; }
            remove { _isValidHasChanged -= value; }
        }

        private Action _startValueChanged;
        /// <summary>
        /// Raised when an element edit changes the first boundary, Values[0].
        /// </summary>
        public event Action StartValueChanged
        {
            add { _startValueChanged += value; }
            remove { _startValueChanged -= value;}
        }

        private Action _endValueChanged;
        /// <summary>
        /// Raised when an element edit changes the last boundary of Values.
        /// </summary>
        public event Action EndValueChanged
        {
            add { _endValueChanged += value; }
            remove { _endValueChanged -= value; }
        }

        /// <summary>
        /// One element per range, built by CreateNewEnvElements; the schema is subscribed to every
        /// element's four change events.
        /// </summary>
        private IList<EnvRangeElementNew> _envRangeElements;

        /// <summary>
        /// The lists are copied with ToList, so later edits through the schema do not write into
        /// the caller's lists.
        /// </summary>
        public EnvRangeSchema(string name, AnalysType analysType, IList<double> values, IList<Color> colors, 
            IList<Color> anchorColors, IList<bool> isValidList, string schemeGuid, string elevationBaseElementGuid, 
            string colorSchemeUniqueId, int numberOfRanges, double rangeStep, SchemaCreationRule rule)
        {
            _analysType = analysType;
            ColorSchemeUniqueId = colorSchemeUniqueId;
            Name = name;
            Values = values.ToList();
            Colors = colors.ToList();
            AnchorColors = anchorColors.ToList();
            ValidList = isValidList.ToList();
            ElevationBaseElementGuid = elevationBaseElementGuid;
            // Must run before the elements are built, because each element receives _baseElevation
            // in its constructor.
            _baseElevation = IoCContainer.ResolveMain<IElementCollector>()
                .GetBaseElevationFromGuid(ElevationBaseElementGuid);
            _envRangeElements = CreateNewEnvElements(values, colors, isValidList);
            // A null guid gives a fresh one; Duplicate relies on this, while Clone passes the
            // existing Guid.
            _guid = schemeGuid ?? System.Guid.NewGuid().ToString();
            NumberOfRanges = numberOfRanges;
            RangeStep = rangeStep;
            SchemaCreationRule = rule;
            _appDependentValuesService = IoCContainer.ResolveMain<IColorPaletteProvider>();
        }
        
        /// <summary>
        /// Pads the values with null at both ends so each adjacent pair becomes one range: values
        /// [10, 20] become [null, 10, 20, null] and give three ranges (null–10), (10–20) and
        /// (20–null) with indexes 0, 1, 2. Colors and validList need at least values.Count + 1
        /// entries, otherwise the indexing throws.
        /// </summary>
        private IList<EnvRangeElementNew> CreateNewEnvElements(IList<double> values, IList<Color> colors, IList<bool> validList)
        {
            var doubleList = values.Cast<double?>().ToList();
            doubleList.Add(null);
            doubleList.Insert(0, null);
            var envRangeElements = new EnvRangeElementNew[colors.Count];
            for (var i = 0; i < values.Count + 1; i++)
            {
                var startValue = doubleList[i];
                var endValue = doubleList[i + 1];
                var color = colors[i];
                var isValid = validList[i];
                var envRangeElement = new EnvRangeElementNew(startValue, endValue, color, isValid, i, _baseElevation);
                // Each element reports edits back here with its index, which the handlers use to
                // keep Values and the neighbouring elements consistent.
                envRangeElement.StartValueChanged += OnNewStartValueSet;
                envRangeElement.EndValueChanged += OnNewEndValueSet;
                envRangeElement.IsValidChanged += OnIsValidListHasChanged;
                envRangeElement.ColorChanged += OnColorSet;
                envRangeElements[i] = envRangeElement;
            }

            return envRangeElements;
        }
        
        /// <summary>
        /// Stores the new range color; when the scheme is custom, a change to the first or last
        /// range also updates the matching end of AnchorColors, so later interpolation keeps that
        /// color.
        /// </summary>
        private void OnColorSet(Color color, int index)
        {
            Colors[index] = color;
            var colorScheme = _appDependentValuesService.GetColorSchemeFromUniqueId(ColorSchemeUniqueId);
            if (!colorScheme.IsCustom) return;
            if (index == 0)
            {
                AnchorColors[0] = color;
            }

            // With a single element both branches apply and both anchor ends receive the color.
            if (index == _envRangeElements.Count - 1)
            {
                AnchorColors[AnchorColors.Count - 1] = color;
            }
        }
        
        private void OnIsValidListHasChanged(bool isValid, int index)
        {
            ValidList[index] = isValid;
            _isValidHasChanged?.Invoke();
        }
        
        /// <summary>
        /// Element index ends at Values[index], so the following element is given the same value as
        /// its start. With 4 elements, index 0 moves the first boundary and index 2 the last
        /// boundary (Values[2]).
        /// </summary>
        private void OnNewEndValueSet(double? endValue, int index)
        {
            Values[index] = endValue.Value;
            _envRangeElements[index + 1].SetStartValue(endValue);
            if (index == 0) _startValueChanged?.Invoke();
            if (index == _envRangeElements.Count - 2) _endValueChanged?.Invoke();
        }
        
        /// <summary>
        /// Element index starts at Values[index - 1], so the previous element's end follows. Index
        /// 1 changes the first boundary and the last index changes the last boundary.
        /// </summary>
        private void OnNewStartValueSet(double? startValue, int index)
        {
            Values[index-1] = startValue.Value;
            _envRangeElements[index - 1].SetEndValue(startValue);
            if (index == Colors.Count -1) _endValueChanged?.Invoke();
            if (index == 1) _startValueChanged?.Invoke();
        }

        /// <summary>
        /// Only valid ranges whose limits overlap [minValue, maxValue] produce labels, each clipped
        /// by GetEnvElevation to that window.
        /// </summary>
        internal IList<RangeLabelViewModel> CreateShapesInRange(Document document, double minValue, double maxValue)
        {
            var envElevations = _envRangeElements.Where(e => e.IsValid && e.RangeLimit.Intersects(new RangeLimit(minValue, maxValue)))
                .Select(range => range.GetEnvElevation(document, minValue, maxValue))
                .ToList();
            return envElevations;
        }
        
        /// <summary>
        /// Same filter as CreateShapesInRange, but returns the elements themselves instead of
        /// building labels.
        /// </summary>
        internal IList<EnvRangeElementNew> GetRangeElementsInRange(Document document, double minValue, double maxValue)
        {
            var envElevations = _envRangeElements.Where(e => e.IsValid && e.RangeLimit.Intersects(new RangeLimit(minValue, maxValue))).ToList();
            return envElevations;
        }
        
        /// <summary>
        /// Unlike the in-range variants, every element is included here, valid or not.
        /// </summary>
        internal IList<RangeLabelViewModel> CreateShapes(Document document)
        {
            var envElevations = _envRangeElements
                .Select(range => range.GetEnvTemperature(document))
                .ToList();
            return envElevations;
        }
        
        /// <summary>
        /// Keeps the same Guid; the lists are copied again by the constructor, and the base
        /// elevation is looked up anew from ElevationBaseElementGuid rather than copied from
        /// _baseElevation.
        /// </summary>
        public EnvRangeSchema Clone()
        {
            return new EnvRangeSchema(Name, AnalysType, Values, Colors, AnchorColors, ValidList, Guid, ElevationBaseElementGuid, ColorSchemeUniqueId, NumberOfRanges ,RangeStep, SchemaCreationRule);
        }

        public void SetName(string newName)
        {
            Name = newName;
        }

        private string _name;

        public string Name
        {
            get => _name;
            private set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        
        private IList<bool> _validList;

        public IList<bool> ValidList
        {
            get => _validList;
            private set => _validList = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Updates the stored elevation and every existing element in place; the elements are not
        /// rebuilt.
        /// </summary>
        public void SetBaseElevation(string elevationBaseElementUniqueId, double baseElevation)
        {
            ElevationBaseElementGuid = elevationBaseElementUniqueId;
            _baseElevation = baseElevation;
            foreach (var rangeElement in _envRangeElements)
            {
                rangeElement.SetBaseElevation(baseElevation);
            }
        }

        /// <summary>
        /// Picks the index of the first true entry in ValidList and disables that element's check
        /// box.
        /// </summary>
        public void DisableLastValidCheckBox()
        {
            var lastValidCheckBoxIndex =
                ValidList.Select((b, i) => (b, i)).FirstOrDefault(b => b.b).i;
            if (lastValidCheckBoxIndex == -1)
            {
                return;
            }
            _envRangeElements[lastValidCheckBoxIndex].DisableCheckBox();
        }

        /// <summary>
        /// Re-enables the check box of every element.
        /// </summary>
        public void EnableAllCheckBoxes()
        {
            foreach (var envRangeElement in _envRangeElements)
            {
                envRangeElement.EnableCheckBox();
            }
        }

        /// <summary>
        /// Returns the live list, so changes to it act on the schema's own elements.
        /// </summary>
        public IList<EnvRangeElementNew> GetEnvRangeElements()
        {
            return _envRangeElements;
        }

        /// <summary>
        /// Differs from Clone only in taking a new name and passing a null guid, which makes the
        /// constructor generate a fresh Guid.
        /// </summary>
        public EnvRangeSchema Duplicate(string name)
        {
            return new EnvRangeSchema(name, AnalysType, Values, Colors, AnchorColors, ValidList, null, 
                ElevationBaseElementGuid, ColorSchemeUniqueId, NumberOfRanges, RangeStep, SchemaCreationRule);
        }

        /// <summary>
        /// Compares boundaries within 0.00001, colors by RGB, the valid flags and the base element
        /// guid; Name, AnchorColors, the color scheme and the creation settings are not compared.
        /// </summary>
        public bool AreEqual(EnvRangeSchema modifiedSchema)
        {
            if (!AreValuesEqual(modifiedSchema)) return false;
            if (!AreEqual(modifiedSchema.Colors)) return false;
            if (!AreEqual(modifiedSchema.ValidList)) return false;
            if (!AreEqual(modifiedSchema.ElevationBaseElementGuid)) return false;

            return true;
        }

        private bool AreEqual(string value)
        {
            return ElevationBaseElementGuid.Equals(value);
        }

        private bool AreEqual(IList<bool> validList)
        {
            if (ValidList.Count != validList.Count) return false;

            for (int i = 0; i < ValidList.Count; i++)
            {
                if (ValidList[i] != validList[i]) return false;
            }

            return true;
        }

        private bool AreEqual(IList<Color> colors)
        {
            if (Colors.Count != colors.Count) return false;

            for (int i = 0; i < Colors.Count; i++)
            {
                if(!AreEqual(Colors[i], colors[i])) return false;
            }

            return true;
        }

        /// <summary>
        /// Alpha or other Color state is ignored; two colors match when their red, green and blue
        /// parts are equal.
        /// </summary>
        private bool AreEqual(Color color1, Color color2)
        {
            return color1.Red == color2.Red && color1.Green == color2.Green && color1.Blue == color2.Blue;
        }

        /// <summary>
        /// Values match pairwise when they differ by less than 0.00001; lists of different length
        /// never match.
        /// </summary>
        private bool AreValuesEqual(EnvRangeSchema other)
        {
            if (Values.Count != other.Values.Count) return false;

            for (int i = 0; i < Values.Count; i++)
            {
                if (!(Math.Abs(Values[i] - other.Values[i]) < 0.00001)) return false;
            }

            return true;
        }

        public double GetBaseElevation()
        {
            return _baseElevation;
        }

        /// <summary>
        /// Switching from a non-custom to a custom scheme seeds AnchorColors from the old scheme's
        /// colors, with the first and last replaced by the current first and last range colors, and
        /// keeps the range colors as they are. Custom to custom changes nothing beyond the id. A
        /// non-custom target recomputes one color per element and pushes each into its element.
        /// </summary>
        public void SetColorScheme(string colorSchemeUniqueId)
        {
            var oldColorSchemeGuid = ColorSchemeUniqueId;
            ColorSchemeUniqueId = colorSchemeUniqueId;
            var newColorScheme = _appDependentValuesService.GetColorSchemeFromUniqueId(ColorSchemeUniqueId);
            if (newColorScheme.IsCustom)
            {
                if (_appDependentValuesService.GetColorSchemeFromUniqueId(oldColorSchemeGuid).IsCustom) return;
                var anchorColors = _appDependentValuesService.GetColorSchemeFromUniqueId(oldColorSchemeGuid).Colors.ToList();
                anchorColors[0] = Colors.FirstOrDefault();
                anchorColors[anchorColors.Count - 1] = Colors.LastOrDefault();
                AnchorColors = anchorColors;
                return;
            }

            Colors = SetColorsFromColorScheme(newColorScheme.Colors);
            for (int i = 0; i < Colors.Count; i++)
            {
                _envRangeElements[i].SetColorThrowCode(Colors[i]);
            }
        }

        /// <summary>
        /// Asks the provider to spread the scheme colors over as many entries as there are
        /// elements.
        /// </summary>
        private IList<Color> SetColorsFromColorScheme(IList<Color> colorSchemeColors)
        {
            return _appDependentValuesService.GetColorsFromColorsScheme(colorSchemeColors, _envRangeElements.Count);
        }
        
        /// <summary>
        /// True when the boundaries differ from what the creation rule would generate or the colors
        /// differ from the interpolated custom palette.
        /// </summary>
        public bool AreValuesOrColorsCustom()
        {
            return AreValuesCustom() || AreColorsCustom();
        }

        /// <summary>
        /// Always false for a non-custom scheme; for a custom one, regenerates Values.Count + 1
        /// colors from AnchorColors and reports whether any range color differs from them.
        /// </summary>
        private bool AreColorsCustom()
        {
            var colorScheme = _appDependentValuesService.GetColorSchemeFromUniqueId(ColorSchemeUniqueId);
            if (!colorScheme.IsCustom) return false;
            var numberOfColors = Values.Count + 1;
            var colorSchemeColors = colorScheme.IsCustom ? AnchorColors : colorScheme.Colors;
            var colors = _appDependentValuesService.GetColorsFromColorsScheme(colorSchemeColors, numberOfColors);
            return !AreEqual(colors);
        }
        
        /// <summary>
        /// Regenerates the boundaries from the current rule and compares with a tolerance of 0.001.
        /// </summary>
        private bool AreValuesCustom()
        {
            var schemeValues = GetValuesByRule();
            return !AreEqual(Values, schemeValues);
        }
        
        private bool AreEqual(IList<double> values, IList<double> schemeValues)
        {
            if (values.Count != schemeValues.Count) return false;

            return values.Select((t, i) => Math.Abs(t - schemeValues[i]) < 0.001).All(b => b);
        }

        public void SetNumberOfRanges(int numberOfRanges)
        {
            NumberOfRanges = numberOfRanges;
        }

        /// <summary>
        /// Moves the first boundary and keeps elements 0 and 1 in step; it needs at least two
        /// elements.
        /// </summary>
        public void SetStartValue(double startValue)
        {
            Values[0] = startValue;
            _envRangeElements[0].SetEndValue(startValue);
            _envRangeElements[1].SetStartValue(startValue);
        }

        /// <summary>
        /// Order matters: Values is regenerated first because the color and flag counts derive from
        /// it, and the elements are rebuilt last from the new lists. Colors and flags are kept when
        /// their count is unchanged; otherwise colors are re-interpolated and all flags reset to
        /// true.
        /// </summary>
        public void UpdateValues()
        {
            Values = GetValuesByRule();
            var numberOfColors = Values.Count + 1;
            var colorScheme = _appDependentValuesService.GetColorSchemeFromUniqueId(ColorSchemeUniqueId);
            var colorSchemeColors = colorScheme.IsCustom ? AnchorColors : colorScheme.Colors;
            Colors = SetColors(colorSchemeColors, numberOfColors);
            ValidList = SetValidList(numberOfColors);
            _envRangeElements = GenerateEnvRangeElements();
        }

        /// <summary>
        /// Detaches the handlers from the old elements before building new ones, so old elements no
        /// longer write into this schema's lists.
        /// </summary>
        private IList<EnvRangeElementNew> GenerateEnvRangeElements()
        {
            foreach (var rangeElement in _envRangeElements ?? new List<EnvRangeElementNew>())
            {
                rangeElement.StartValueChanged -= OnNewStartValueSet;
                rangeElement.EndValueChanged -= OnNewEndValueSet;
                rangeElement.IsValidChanged -= OnIsValidListHasChanged;
                rangeElement.ColorChanged -= OnColorSet;
            }
            return CreateNewEnvElements(Values, Colors, ValidList);
        }

        /// <summary>
        /// Keeps the existing flags when the count still fits, otherwise returns a list of
        /// numberOfColors true values.
        /// </summary>
        private IList<bool> SetValidList(int numberOfColors)
        {
            return ValidList.Count.Equals(numberOfColors) ? ValidList : Enumerable.Range(0, numberOfColors).Select(i => true).ToList();
        }

        /// <summary>
        /// Keeps the existing colors when the count still fits, otherwise interpolates
        /// numberOfColors colors from the given palette.
        /// </summary>
        private IList<Color> SetColors(IList<Color> colorSchemeColors, int numberOfColors)
        {
            return Colors.Count.Equals(numberOfColors) ? Colors : 
                _appDependentValuesService.GetColorsFromColorsScheme(colorSchemeColors, numberOfColors);
        }

        /// <summary>
        /// Both rules keep the current first and last boundary and regenerate the values between
        /// them; any other rule value throws.
        /// </summary>
        private IList<double> GetValuesByRule()
        {
            switch (SchemaCreationRule)
            {
                case SchemaCreationRule.NumberOfRanges:
                    return GetEqualValueIntervals(NumberOfRanges);
                case SchemaCreationRule.RangeInterval:
                    return GetRangeIntervalValueIntervals();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Steps from the first boundary by RangeStep and always ends on the last boundary.
        /// Example: 0 to 10 with step 3 gives ceil(10/3)+1 = 5, the loop adds 0, 3, 6, 9 and then
        /// 10 is appended. A RangeStep of zero makes the quotient infinite or NaN, which
        /// Convert.ToInt32 rejects with an OverflowException.
        /// </summary>
        private IList<double> GetRangeIntervalValueIntervals()
        {
            var startValue = Values.FirstOrDefault();
            var lastValue = Values.LastOrDefault();
            var numberOfRanges = Convert.ToInt32(Math.Ceiling((lastValue - startValue) / RangeStep)) + 1;
            var values = new List<double>();
            for (int i = 0; i < numberOfRanges - 1; i++)
            {
                values.Add(startValue + RangeStep * i);
            }

            values.Add(lastValue);

            return values;
        }
        
        /// <summary>
        /// numberOfValues is the number of ranges, which needs one boundary fewer. Example: 5
        /// ranges from 0 to 30 gives 4 boundaries, step 30/3 = 10, the loop adds 0, 10, 20 and 30
        /// is appended. With 2 ranges the loop adds nothing and only the last value remains.
        /// </summary>
        private IList<double> GetEqualValueIntervals(int numberOfValues)
        {
            var startValue = Values.FirstOrDefault();
            var lastValue = Values.LastOrDefault();
            var numberOfRanges = numberOfValues-1;
            var step = (lastValue - startValue) / (numberOfRanges-1);
            var values = new List<double>();
            for (int i = 0; i < numberOfRanges - 1; i++)
            {
                values.Add(startValue + step * i);
            }

            values.Add(lastValue);

            return values;
        }

        /// <summary>
        /// Moves the last boundary, which is the end of the second-to-last element and the start of
        /// the last one; it needs at least two elements.
        /// </summary>
        public void SetEndValue(double endValue)
        {
            Values[Values.Count-1] = endValue;
            _envRangeElements[_envRangeElements.Count-2].SetEndValue(endValue);
            _envRangeElements[_envRangeElements.Count-1].SetStartValue(endValue);
        }

        public void SetCreationRule(SchemaCreationRule rule)
        {
            SchemaCreationRule = rule;
        }

        public void SetRangeInterval(double rangeInterval)
        {
            RangeStep = rangeInterval;
        }
        
        /// <summary>
        /// Returns the color of the first valid range containing the value, or null when no valid
        /// range contains it.
        /// </summary>
        public Color GetColor(double value)
        {
            var elevationRange = _envRangeElements.Where(e => e.IsValid)
                .FirstOrDefault(range => range.IsInRange(value));
            return elevationRange?.GetColor();
        }
        
        /// <summary>
        /// Expects at least three points and uses only the first three as a triangle. Each range
        /// overlapping the triangle's Z extent yields the part of the triangle between the range's
        /// start and end heights, built from edge crossings at both heights plus the vertices lying
        /// between them. That polygon is ordered and split into a fan of triangles.
        /// </summary>
        public IList<PointsWithColor> GetPointsWithColor(IList<XYZ> points)
        {
            var pointsWithColor = new List<PointsWithColor>();
            var rangeLimits = _envRangeElements.ToList();
            if(!rangeLimits.Any()) return pointsWithColor;
            const double minDistanceBetweenPoints = 0.0032808398950131233;
            var curves = CreateCurvesFromPoints(points);
            // The start points of the kept edges are the triangle's distinct vertices, so an edge
            // dropped for being too short also drops its duplicate vertex.
            var pointsCollection = curves.Select(c => c.GetEndPoint(0)).ToList();
            var minPointColection = pointsCollection.Min(xyz => xyz.Z);
            var maxPointColection = pointsCollection.Max(xyz => xyz.Z);
            var pointCollectionLimit = new RangeLimit(minPointColection, maxPointColection);
            foreach (var rangeLimit in rangeLimits)
            {
                var rangeLimititem = rangeLimit.RangeLimit;
                // Invalid ranges are not skipped here; they still produce pieces, but
                // GetColorFromRange gives them a null color.
                if(!rangeLimititem.Intersects(pointCollectionLimit)) continue;
                var rangeStartValue = rangeLimititem.GetStartValueDouble();
                var rangeEndValue = rangeLimititem.GetEndValueDouble();
                var pointsSmall = curves.SelectMany(curve => GetPointIfInternal(curve, rangeStartValue))
                    .Distinct(new XYZComparer(0.00001)).ToList();
                var pointsSmallAny = pointsSmall.Any();

                var pointsLarge = curves.SelectMany(curve => GetPointIfInternal(curve, rangeEndValue))
                    .Distinct(new XYZComparer(0.00001)).ToList();
                var pointsLargeAny = pointsLarge.Any();

                var pointsAll = new List<XYZ>();

                // Only the lower height cuts the triangle, so the piece is the crossings plus the
                // vertices above it.
                if(pointsSmallAny && !pointsLargeAny)
                {
                    var pointsList = pointsCollection.Where(p => p.Z > rangeStartValue).ToList();
                    pointsList.AddRange(pointsSmall);
                    pointsAll = pointsList.Distinct(new XYZComparer(0.00001)).ToList();
                }

                if (pointsSmallAny & pointsLargeAny)
                {
                    pointsSmall.AddRange(pointsLarge);
                    pointsSmall.AddRange(pointsCollection.Where(p => p.Z > rangeStartValue && p.Z < rangeEndValue));
                    pointsAll = pointsSmall.Distinct(new XYZComparer(0.00001)).ToList();
                }

                // Only the upper height cuts the triangle, so the piece is the crossings plus the
                // vertices below it.
                if (!pointsSmallAny && pointsLargeAny)
                {
                    var pointsList = pointsCollection.Where(p => p.Z < rangeEndValue).ToList();
                    pointsList.AddRange(pointsLarge);
                    pointsAll = pointsList.Distinct(new XYZComparer(0.00001)).ToList();
                }

                // No height cuts the triangle; if the whole triangle lies within the range,
                // allowing 0.00001 at each end, it is taken as one piece.
                if(!pointsAll.Any() && minPointColection > rangeStartValue - 0.00001 && maxPointColection < rangeEndValue + 0.00001)
                {
                    pointsAll = pointsCollection;
                }
                // Merges points closer than the edge threshold so that near-coincident crossings
                // and vertices do not produce slivers.
                pointsAll = pointsAll.Distinct(new XYZComparer(minDistanceBetweenPoints)).ToList();

                if (pointsAll.Count < 3) continue;
                var pointsOrdered = CreateOrderedListOfPoints(pointsAll);
                if (pointsOrdered == null) continue;
                if (!pointsOrdered.Any()) continue;

                var color = GetColorFromRange(rangeLimit);

                // Fan triangulation from the first ordered point: 4 points give 2 triangles and 5
                // points give 3. Any other count adds nothing for that range.
                switch (pointsOrdered.Count)
                {
                    case 3:
                        pointsWithColor.Add(new PointsWithColor(pointsOrdered, color));
                        break;

                    case 4:
                        pointsWithColor.Add(new PointsWithColor(new List<XYZ> { pointsOrdered[0], pointsOrdered[1], pointsOrdered[2] }, color));
                        pointsWithColor.Add(new PointsWithColor(new List<XYZ> { pointsOrdered[0], pointsOrdered[2], pointsOrdered[3] }, color));
                        break;

                    case 5:
                        pointsWithColor.Add(new PointsWithColor(new List<XYZ> { pointsOrdered[0], pointsOrdered[1], pointsOrdered[2] }, color));
                        pointsWithColor.Add(new PointsWithColor(new List<XYZ> { pointsOrdered[0], pointsOrdered[2], pointsOrdered[3] }, color));
                        pointsWithColor.Add(new PointsWithColor(new List<XYZ> { pointsOrdered[0], pointsOrdered[3], pointsOrdered[4] }, color));
                        break;
                }
            }

            return pointsWithColor;
        }

        private Color GetColorFromRange(EnvRangeElementNew envRangeElement)
        {
            return !envRangeElement.IsValid ? null : envRangeElement.GetColor();
        }

        /// <summary>
        /// Returns null for fewer than three points and an empty list when any exception is thrown;
        /// callers skip both.
        /// </summary>
        private IList<XYZ> CreateOrderedListOfPoints(List<XYZ> pointsAll)
        {
            if(pointsAll.Count < 3) return null;
            try
            {
                // The plane through the first three points supplies the normal for a local frame
                // centred on the centroid.
                var plane = Plane.CreateByThreePoints(pointsAll[0], pointsAll[1], pointsAll[2]);
                var pointCentroid = pointsAll.Aggregate((a, b) => a + b) / pointsAll.Count;

                var transformFrom3DTo2D = Transform.Identity;
                transformFrom3DTo2D.Origin = pointCentroid;
                // Local X points from the centroid to the first point, so that point sorts at
                // angle 0.
                transformFrom3DTo2D.BasisX = (pointsAll.First() - pointCentroid).Normalize();
                // The normal is flipped to point upward so that the angular order keeps the same
                // winding whichever way the first three points run.
                transformFrom3DTo2D.BasisZ = plane.Normal.DotProduct(XYZ.BasisZ) > 0 ? plane.Normal.Normalize() : plane.Normal.Negate().Normalize();
                transformFrom3DTo2D.BasisY = (transformFrom3DTo2D.BasisZ.CrossProduct(transformFrom3DTo2D.BasisX)).Normalize();
                // The built transform maps local to world; its inverse maps world points into the
                // plane's 2D frame for sorting, and the inverse of that maps the sorted points
                // back.
                transformFrom3DTo2D = transformFrom3DTo2D.Inverse;

                var pointsTransformed = pointsAll.Select(p => transformFrom3DTo2D.OfPoint(p)).OrderBy(GetAngleToOrigin).ToList();
                var pointsOrdered = pointsTransformed.Select(transformFrom3DTo2D.Inverse.OfPoint).ToList();

                return pointsOrdered;
            }

            catch
            {
                return new List<XYZ>();
            }

        }

        /// <summary>
        /// Polar angle of the point's X and Y, in the range -π to π: (0, 1) gives π/2, (0, -1)
        /// gives -π/2, and (-1, 0) gives -π because Y = 0 takes the negative sign. A point at the
        /// origin gives NaN.
        /// </summary>
        private double GetAngleToOrigin(XYZ point)
        {
            var r = Math.Sqrt(Math.Pow(point.X, 2) + Math.Pow(point.Y, 2));
            var phaseSign = point.Y > 0 ? 1 : -1;
            return phaseSign * Math.Acos(point.X / r);
        }

        /// <summary>
        /// Returns the curve's endpoints that lie at the given height, or the single point where
        /// the curve crosses it strictly between its endpoints, or an empty list.
        /// </summary>
        private List<XYZ> GetPointIfInternal(Curve curve, double value)
        {
            const double minDistSquared = 0.00001;
            var points = Enumerable.Range(0, 2).Select(curve.GetEndPoint).OrderBy(p => p.Z).ToList();
            // The exact match is only the trigger; endpoints within the tolerance of the height
            // are then returned.
            if (points.Any(p => p.Z.Equals(value)))
            {
                return points.Where(xyz => Math.Abs(xyz.Z - value) < minDistSquared).ToList();
            }
            if (points[0].Z < value - minDistSquared &&
                points[1].Z > value + minDistSquared)
            {
                // Moves along the unit direction until Z reaches the height. Example: from (0, 0,
                // 0) to (0, 4, 2) at height 1, the distance is 1 / (2/√20) = √20/2, which gives
                // the point (0, 2, 1).
                var direction = (points[1] - points[0]).Normalize();
                var distance = (value - points[0].Z) / direction.Z;
                var posX = direction.X * distance + points[0].X;
                var posY = direction.Y * distance + points[0].Y;
                return new List<XYZ> { new XYZ(posX, posY, value) };
            }
            return new List<XYZ>();
        }

        /// <summary>
        /// Builds the closed edge loop 0→1→2→0 from the first three points, leaving out any edge no
        /// longer than the threshold.
        /// </summary>
        private IList<Curve> CreateCurvesFromPoints(IList<XYZ> newPoints)
        {
            const double  minDistSquared = 0.0032808398950131233;
            var curves = new List<Curve>();

            if (newPoints[0].DistanceTo(newPoints[1]) > minDistSquared)
            {
                curves.Add(Line.CreateBound(newPoints[0], newPoints[1]));
            }

            if (newPoints[1].DistanceTo(newPoints[2]) > minDistSquared)
            {
                curves.Add(Line.CreateBound(newPoints[1], newPoints[2]));
            }

            if (newPoints[2].DistanceTo(newPoints[0]) > minDistSquared)
            {
                curves.Add(Line.CreateBound(newPoints[2], newPoints[0]));
            }

            return curves;
        }
    }
}
