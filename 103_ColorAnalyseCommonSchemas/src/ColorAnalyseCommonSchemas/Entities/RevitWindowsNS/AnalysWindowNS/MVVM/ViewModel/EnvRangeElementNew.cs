/*
 * Holds one colour range of an analysis legend: a start and end limit stored as absolute values, a
 * colour, a validity flag and an index. The values shown are the stored limits minus
 * baseElevation. Values coming back from the LegendItem control are shifted up again before they
 * are stored, then re-raised with the index through the public events. Changes made in code go the
 * other way and update the control silently if one exists. Material-name labels format the shifted
 * limits with the project units, or fall back to localized below or above text when a limit is
 * open.
 */
using System;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Misc;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.Entities.ColorAnalyseCreatorNS.PreliminaryShapesGrouperNS.ElevationPreliminaryShapesGrouperNS;

namespace ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel
{
    public class EnvRangeElementNew
    {
        /// <summary>
        /// Handlers receive the new absolute value and this range's index. For example, a control
        /// value of 2.0 with baseElevation 10.0 is raised as 12.0.
        /// </summary>
        public event Action<double?, int> StartValueChanged;
        public event Action<double?, int> EndValueChanged;
        public event Action<bool, int> IsValidChanged;
        public event Action<Color, int> ColorChanged;
        
        public bool IsValid => isValid;
        /// <summary>
        /// Returns a clone, so callers cannot change this range's limits through it.
        /// </summary>
        public RangeLimit RangeLimit => rangeToUser.Clone();

        public EnvRangeElementNew(
            double? startValue,
            double? endValue,
            Color color,
            bool isValid,
            int index,
            double baseElevation)
        {
            this.baseElevation = baseElevation;
            // Limits are kept absolute; baseElevation is subtracted only when they are shown or
            // formatted.
            rangeToUser = new RangeLimit(startValue, endValue);
            this.color = color;
            this.isValid = isValid;
            this.index = index;
        }

        /// <summary>
        /// Builds a LegendItem that shows the limits relative to baseElevation and wires its change
        /// notifications back into this object. It also stores the control so later setters can
        /// update it; calling it again replaces the stored control.
        /// </summary>
        internal LegendItem CreateDisplay(Document doc)
        {
            // Crea una nueva instancia de LegendItem
            var envControl = new LegendItem(
                doc,
                rangeToUser.StartValue - baseElevation,
                rangeToUser.EndValue - baseElevation,
                color,
                isValid
            );

            // Asigna acciones personalizadas
            envControl.SubscribeBrushChanged(OnEnvControlValueChanged);
            envControl.SubscribeEndValueChanged(OnEnvControlEndValueChanged);
            envControl.SubscribeBrushChanged(OnEnvControlIsValid);
            envControl.SubscribeBrushChanged(OnEnvControlColorChanged);

            // Guarda la instancia del control
            control = envControl;

            return envControl;
        }

        private void OnEnvControlColorChanged(Color color)
        {
            this.color = color;
            ColorChanged?.Invoke(color, index);
        }

        private void OnEnvControlIsValid(bool isValid)
        {
            this.isValid = isValid;
            IsValidChanged?.Invoke(isValid, index);
        }

        private void OnEnvControlEndValueChanged(double? value)
        {
            // A null control value stays null after the addition, which leaves the end limit open.
            double? finalValue = value + baseElevation;
            rangeToUser.EndValue = finalValue;
            EndValueChanged?.Invoke(finalValue, index);
        }

        private void OnEnvControlValueChanged(double? value)
        {
            double? finalValue = value + baseElevation;
            rangeToUser.StartValue = finalValue;
            StartValueChanged?.Invoke(finalValue, index);
        }

        /// <summary>
        /// The row that shows this range in the analysis window: visible when the range meets the
        /// values the surface takes, from minValue to maxValue.
        /// </summary>
        internal LegendItem ToEnvViewShape(Document doc, double minValue, double maxValue)
        {
            var display = CreateDisplay(doc);
            // A range that does not overlap minValue to maxValue still gets a row, but that row is
            // collapsed.
            display.IsVisible = AreLimitsIntersecting(minValue, maxValue) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            return display;
        }

        public bool AreLimitsIntersecting(double minValue, double maxValue)
        {
            return rangeToUser
                .Intersects(new RangeLimit(minValue, maxValue));
        }

        public void SetEndValue(double? value)
        {
            rangeToUser.EndValue = value;
            // Before CreateDisplay runs there is no control, and only the stored limit changes.
            control?.SetEndValueSilently(rangeToUser.EndValue - baseElevation);
        }

        /// <summary>
        /// Stored limits do not move; only the displayed values are recomputed. For example, a
        /// start of 12.0 with a new base of 10.0 shows as 2.0.
        /// </summary>
        public void SetBaseElevation(double baseElevation)
        {
            this.baseElevation = baseElevation;

            // Change limits
            control?.SetStartValueSilently(rangeToUser.StartValue - baseElevation);
            control?.SetEndValueSilently(rangeToUser.EndValue - baseElevation);
        }

        public void SetStartValue(double? value)
        {
            rangeToUser.StartValue = value;
            control?.SetStartValueSilently(rangeToUser.StartValue - baseElevation);
        }

        public void DisableCheckBox()
        {
            control?.DisableCheckBox();
        }

        public void EnableCheckBox()
        {
            control?.EnableCheckBox();
        }

        public bool IsValueInside(double value)
        {
            return rangeToUser.IsInside(value);
        }

        /// <summary>
        /// A Levels analysis is formatted as a volume, every other type as a length.
        /// </summary>
        private InternalUnitType Get(AnalysType parameter)
        {
            switch (parameter)
            {
                case AnalysType.Levels:
                    return InternalUnitType.Volume;
                default:
                    return InternalUnitType.Length;
            }
        }

        /// <summary>
        /// An open (null) start gives the localized below text. Otherwise the start relative to
        /// baseElevation is formatted with the document's units.
        /// </summary>
        public string GetStartValueToMaterialName(Document doc, 
            AnalysType analysType)
        {   
            if(rangeToUser.StartValue == null)
            {
                return IoCContainer.ResolveMain<IMultilangProvider>()
                    .GetText(MultiLangKey.TxtBelow);
            }
            var currentConnector = new clOldConnector(doc);
            var converter = Get(analysType);
            return currentConnector.Format(doc.GetUnits(),
                converter, rangeToUser.StartValue.Value - baseElevation);
        }

        /// <summary>
        /// Same as GetStartValueToMaterialName but for the end limit, using the above text when the
        /// end is open.
        /// </summary>
        public string GetEndValueToMaterialName(Document doc, AnalysType analysType)
        {
            if(rangeToUser.EndValue == null)
            {
                return IoCContainer.ResolveMain<IMultilangProvider>()
                    .GetText(MultiLangKey.TxtAbove);
            }
            var currentConnector = new clOldConnector(doc);
            var converter = Get(analysType);
            return currentConnector.Format(doc.GetUnits(),
                converter, rangeToUser.EndValue.Value - baseElevation);
        }

        public Color GetColor()
        {
            // Builds a new Color from the channels, so callers do not share the stored instance.
            return new Color(color.Red, color.Green, color.Blue);
        }

        public int GetIndex()
        {
            return index;
        }

        public string GetStringRange(Document doc,
            AnalysType analysType)
        {
            // Joins the two labels with " - ". An open start puts the below text before the dash,
            // and an open end puts the above text after it.
            return $"{GetStartValueToMaterialName(doc, analysType)} - {GetEndValueToMaterialName(doc, analysType)}";
        }

        public void SetColorThrowCode(Color color)
        {
            // Sets the colour through the control created by CreateDisplay; the color field is not
            // assigned here.
            control.SetColorAndBrush(color);
        }

        private Color color;
        private bool isValid;
        private readonly int index;
        /// <summary>
        /// Set by CreateDisplay and null until then; the setters that use the null-conditional
        /// operator skip it in that case.
        /// </summary>
        private LegendItem control;
        /// <summary>
        /// Offset subtracted from the stored limits for display and added back to values coming
        /// from the control.
        /// </summary>
        private double baseElevation;
        private RangeLimit rangeToUser;
    }
}
