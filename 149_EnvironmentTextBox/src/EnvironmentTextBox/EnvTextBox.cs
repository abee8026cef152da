/*
 * Shows a number from a Revit document as display-unit text while keeping the value in internal
 * units in InternalValue, and keeps the two in step in both directions. Text is parsed back on
 * Enter, on losing focus, or when a global mouse hook sees the cursor leave the window and enter
 * the drawing area. Parsing goes through TryParse, a sign check, and an optional predicate;
 * FormatValue then rewrites the text and sets IsParsed. Values written to InternalValue from
 * outside go through the change callback into EditInternalValuesInTextbox. The _updating flag lets
 * the box write InternalValue itself without that callback reformatting the text.
 */
#region Namespaces

using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TextBox = System.Windows.Controls.TextBox;

#endregion

namespace EnvironmentTextBox
{
    public partial class EnvTextBox : TextBox
    {
        // Создание зависимых свойств
        public static readonly DependencyProperty RevitDocumentProperty = DependencyProperty.Register("RevitDocument",
            typeof(object), typeof(EnvTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// When true, a failed parse also focuses the enclosing DataGridCell before focus returns
        /// to the box, so the grid stays on the invalid cell.
        /// </summary>
        public static readonly DependencyProperty ItsGridTextBoxProperty = DependencyProperty.Register("ItsGridTextBox",
            typeof(Boolean), typeof(EnvTextBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Takes effect only while UnitType is the zero enum value; both parsing and formatting
        /// then use the converter's TryParseBig and FormatBig instead of the unit-based calls.
        /// </summary>
        public static readonly DependencyProperty ParseBigLengthProperty = DependencyProperty.Register("ParseBigLength",
            typeof(Boolean), typeof(EnvTextBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// When false, every conversion method returns at once, so Text and InternalValue are no
        /// longer kept in step by this control.
        /// </summary>
        public static readonly DependencyProperty NeedToParseUnitsProperty =
            DependencyProperty.Register("NeedToParseUnits", typeof(Boolean),
                typeof(EnvTextBox),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Typed as object so a binding can supply either an InternalUnitType or a string; the
        /// getter normalizes it through GetUnitType, and the default is the zero enum value.
        /// </summary>
        public static readonly DependencyProperty UnitTypeProperty = DependencyProperty.Register("UnitType",
            typeof(object), typeof(EnvTextBox),
            new FrameworkPropertyMetadata((InternalUnitType)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                UnitTypeChanged));

        /// <summary>
        /// Rounding step for formatting; zero or negative means the converter's default format, and
        /// in density mode it is the step used for decimal rounding.
        /// </summary>
        public static readonly DependencyProperty ExactAccuracyProperty = DependencyProperty.Register("ExactAccuracy",
            typeof(Double), typeof(EnvTextBox),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// When true, EditTextboxValues returns before reading Text, so typed input is never
        /// parsed; only formatting from InternalValue uses the density branch.
        /// </summary>
        public static readonly DependencyProperty ItsDensityProperty = DependencyProperty.Register("ItsDensity",
            typeof(Boolean), typeof(EnvTextBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Value in the document's internal units; its change callback reformats Text unless the
        /// box itself made the change.
        /// </summary>
        public static readonly DependencyProperty InternalValueProperty = DependencyProperty.Register("InternalValue",
            typeof(Double), typeof(EnvTextBox),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                InternalValueChangedCallback));

        /// <summary>
        /// Defaults to true; set false after a failed parse or a rejected value, and each change
        /// raises IsParsedChanged.
        /// </summary>
        public static readonly DependencyProperty IsParsedProperty = DependencyProperty.Register("IsParsed",
            typeof(Boolean), typeof(EnvTextBox),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                IsParsedChangedCallback));

        /// <summary>
        /// True turns empty text into "0" before parsing; false keeps the box empty, resets
        /// InternalValue to 0 and reports success without an error blink.
        /// </summary>
        public static readonly DependencyProperty ZeroIfEmptyProperty = DependencyProperty.Register("ZeroIfEmpty",
            typeof(Boolean), typeof(EnvTextBox),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// OnlyPositive accepts values &gt;= 0 and OnlyNegative accepts values &lt;= 0, so zero
        /// passes both; other members impose no check.
        /// </summary>
        public static readonly DependencyProperty PositiveNegativeProperty = DependencyProperty.Register("PositiveNegative",
            typeof(NumberType), typeof(EnvTextBox),
            new FrameworkPropertyMetadata(NumberType.All, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Extra predicate on the parsed value; it takes precedence, and AdditionalActionsSender is
        /// only consulted in EditTextboxValues when this one is null.
        /// </summary>
        public static readonly DependencyProperty AdditionalActionsProperty = DependencyProperty.Register("AdditionalActions",
            typeof(RelayCommandWithResult), typeof(EnvTextBox));

        /// <summary>
        /// Extra check that receives the box itself together with the value, as a (sender, value)
        /// tuple.
        /// </summary>
        public static readonly DependencyProperty AdditionalActionsSenderProperty = DependencyProperty.Register("AdditionalActionsSender",
            typeof(RelayCommandWithSender), typeof(EnvTextBox));

        // Свойства зависимости
        public object RevitDocument {
            get => GetValue(RevitDocumentProperty);
            set => SetValue(RevitDocumentProperty, value);
        }

        public bool ItsGridTextBox {
            get => (bool)GetValue(ItsGridTextBoxProperty);
            set => SetValue(ItsGridTextBoxProperty, value);
        }

        public bool ParseBigLength {
            get => (bool)GetValue(ParseBigLengthProperty);
            set => SetValue(ParseBigLengthProperty, value);
        }

        public bool NeedToParseUnits {
            get => (bool)GetValue(NeedToParseUnitsProperty);
            set => SetValue(NeedToParseUnitsProperty, value);
        }

        /// <summary>
        /// Reads through GetUnitType, so a string stored by a binding comes back as the matching
        /// enum member, and null or an unknown string reads as the zero value.
        /// </summary>
        public InternalUnitType UnitType {
            get => GetUnitType(GetValue(UnitTypeProperty));
            set => SetValue(UnitTypeProperty, value);
        }

        private static void UnitTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => GetUnitType(e.NewValue);

        /// <summary>
        /// Null maps to 0, an InternalUnitType is returned as is, and anything else is turned into
        /// a string and parsed case-insensitively; Enum.TryParse also accepts a numeric string such
        /// as "3", while text that fails to parse gives 0.
        /// </summary>
        private static InternalUnitType GetUnitType(object value) {
            switch (value) {
                case null:
                    return 0;
                case InternalUnitType unitType:
                    return unitType;
                default: {
                    string text = value.ToString();
                    return Enum.TryParse<InternalUnitType>(text, true, out InternalUnitType parsedType) ? parsedType : 0;
                }
            }
        }

        public double ExactAccuracy {
            get => (double)GetValue(ExactAccuracyProperty);
            set => SetValue(ExactAccuracyProperty, value);
        }

        public bool ItsDensity {
            get => (bool)GetValue(ItsDensityProperty);
            set => SetValue(ItsDensityProperty, value);
        }

        public double InternalValue {
            get => (double)GetValue(InternalValueProperty);
            set => SetValue(InternalValueProperty, value);
        }

        public bool IsParsed {
            get => (bool)GetValue(IsParsedProperty);
            set => SetValue(IsParsedProperty, value);
        }

        public bool ZeroIfEmpty {
            get => (bool)GetValue(ZeroIfEmptyProperty);
            set => SetValue(ZeroIfEmptyProperty, value);
        }

        public NumberType PositiveNegative {
            get => (NumberType)GetValue(PositiveNegativeProperty);
            set => SetValue(PositiveNegativeProperty, value);
        }

        public RelayCommandWithResult AdditionalActions {
            get => (RelayCommandWithResult)GetValue(AdditionalActionsProperty);
            set => SetValue(AdditionalActionsProperty, value);
        }

        public RelayCommandWithSender AdditionalActionsSender {
            get => (RelayCommandWithSender)GetValue(AdditionalActionsSenderProperty);
            set => SetValue(AdditionalActionsSenderProperty, value);
        }

        /// <summary>
        /// Top-level parent found on Loaded; kept so Unloaded detaches from the same element and
        /// GlobalMouseHandler can measure the cursor against it.
        /// </summary>
        private FrameworkElement _rootElement;
        /// <summary>
        /// True means a change of InternalValue came from outside and Text must be reformatted. The
        /// box sets it false just before writing InternalValue itself; the callback then skips
        /// reformatting once and sets it back to true. It starts true so the first bound value is
        /// formatted.
        /// </summary>
        private bool _updating = true;
        /// <summary>
        /// Set true when the mouse handler commits a value after the cursor reaches the drawing
        /// area; cleared on lost focus and when the mouse re-enters the window.
        /// </summary>
        private bool _focusLocked = false;

        /// <summary>
        /// Parameterless constructor for XAML: fixes a single-line look, limits input to 30
        /// characters and wires the handlers; all dependency properties keep their registered
        /// defaults.
        /// </summary>
        public EnvTextBox()
        {
            MaxLength = 30;
            Height = 22;
            FontSize = 12;
            MaxLines = 1;
            Padding = new Thickness(2, 0, 0, 0);
            MouseDoubleClick += Mouse_DoubleClick;
            LostFocus += TextBox_LostFocus;
            Loaded += UPT_Loaded;
            Unloaded += UPT_Unloaded;
            KeyDown += EnterButtonPressed;
        }

        /// <summary>
        /// Constructor for code: sets the document, unit and sign rules directly, and wraps an
        /// optional plain predicate into AdditionalActions.
        /// </summary>
        public EnvTextBox(Document revitDocument, InternalUnitType unitType = 0, NumberType numberType = NumberType.All,
            bool needToParseUnits = true,
            Predicate<double> additionalCheckFunction = null)
        {
            MaxLength = 30;
            Height = 22;
            FontSize = 12;
            MaxLines = 1;
            Padding = new Thickness(2, 0, 0, 0);
            RevitDocument = revitDocument;
            NeedToParseUnits = needToParseUnits;
            UnitType = unitType;
            PositiveNegative = numberType;
            IsParsed = true;
            InternalValue = 0;
            ItsGridTextBox = false;
            ParseBigLength = false;
            ZeroIfEmpty = true;
            MouseDoubleClick += Mouse_DoubleClick;
            LostFocus += TextBox_LostFocus;
            Loaded += UPT_Loaded;
            Unloaded += UPT_Unloaded;
            KeyDown += EnterButtonPressed;

            if (additionalCheckFunction != null)
            {
                AdditionalActions = new RelayCommandWithResult(additionalCheckFunction);
            }
            else
            {
                AdditionalActions = null;
            }
        }

        internal bool GetUpdating()
        {
            return _updating;
        }

        internal void SetUpdating(bool value)
        {
            _updating = value;
        }

        internal bool GetFocusLocked()
        {
            return _focusLocked;
        }

        internal void SetFocusLocked(bool value)
        {
            _focusLocked = value;
        }

        public event EventHandler IsParsedChanged;

        /// <summary>
        /// WPF calls this only when the effective value actually changes, so setting IsParsed to
        /// true twice raises IsParsedChanged once.
        /// </summary>
        private static void IsParsedChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as EnvTextBox;
            if (textBox != null)
            {
                textBox.OnIsParsedChanged(EventArgs.Empty);
            }
        }

        protected virtual void OnIsParsedChanged(EventArgs e)
        {
            IsParsedChanged?.Invoke(this, e);
        }

        /// <summary>
        /// When _updating is true, the change came from a binding or external code and Text is
        /// reformatted. When false, the box wrote the value itself, so the text is already right
        /// and only the flag is restored.
        /// </summary>
        private static void InternalValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EnvTextBox textBox)
            {
                if (textBox.GetUpdating())
                {
                    textBox.EditInternalValuesInTextbox();
                }
                else
                {
                    textBox.SetUpdating(true);
                }
            }
        }

        private void Mouse_DoubleClick(object sender, MouseButtonEventArgs eventArgs)
        {
            (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// Removes the hook first so no mouse-move commit runs after focus has left, then parses
        /// with additionalAction true so a bad value blinks and takes focus back.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            MouseHookHelper.EnsureHookRemoved();
            if (sender is EnvTextBox textBox)
            {
                textBox.SetFocusLocked(false);
                EditTextboxValues(textBox, true);
            }
        }

        /// <summary>
        /// Attaches to the top-level parent: a global mouse-move handler plus enter/leave handlers
        /// that switch the hook on and off. Without a root nothing is attached.
        /// </summary>
        private void UPT_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is EnvTextBox textBox))
                return;

            _rootElement = CommonTools.FindRootParent((TextBox)sender);
            if (_rootElement == null)
                return;

            MouseHookHelper.Hook.AddMouseMoveHandler(GlobalMouseHandler);
            _rootElement.MouseLeave += Form_MouseLeave;
            _rootElement.MouseEnter += Form_MouseEnter;

            // Deferred to Loaded priority, so the call runs after this handler returns and the
            // current layout work is done.
            Dispatcher.BeginInvoke(new Action(() => _rootElement.ParseElement(textBox)), DispatcherPriority.Loaded);
        }

        private void UPT_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removed unconditionally so a hook installed by Form_MouseLeave does not outlive the
            // control.
            MouseHookHelper.EnsureHookRemoved();

            // The stored root is used, because the box is already detached and a new lookup may
            // not find the root the handlers were attached to.
            _rootElement = _rootElement ?? CommonTools.FindRootParent((TextBox)sender);
            if (_rootElement == null)
                return;

            MouseHookHelper.Hook.RemoveMouseMoveHandler(GlobalMouseHandler);
            _rootElement.MouseLeave -= Form_MouseLeave;
            _rootElement.MouseEnter -= Form_MouseEnter;
        }

        /// <summary>
        /// Enter commits the text and then pushes both bindings to their sources, because a TextBox
        /// Text binding by default only updates its source on LostFocus.
        /// </summary>
        private void EnterButtonPressed(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (sender is EnvTextBox textBox)
                {
                    EditTextboxValues(textBox, true);

                    // Force update the binding source
                    BindingExpression textBoxBinding = BindingOperations.GetBindingExpression(textBox, TextProperty);
                    BindingExpression valueBinding = BindingOperations.GetBindingExpression(this, InternalValueProperty);

                    textBoxBinding?.UpdateSource();
                    valueBinding?.UpdateSource();
                }
            }
        }

        /// <summary>
        /// The hook is installed only while the cursor is outside the window, so global mouse moves
        /// are watched only then.
        /// </summary>
        private void Form_MouseLeave(object sender, MouseEventArgs e)
        {
            _rootElement = (FrameworkElement)sender;
            MouseHookHelper.EnsureHookInstalled();
        }

        private void Form_MouseEnter(object sender, MouseEventArgs e)
        {
            SetFocusLocked(false);
            MouseHookHelper.EnsureHookRemoved();
        }

        /// <summary>
        /// On each global mouse move with the hook active, commits the text once the cursor is both
        /// outside the buffer zone around the root element and inside the drawing area. A
        /// non-Document RevitDocument makes it do nothing.
        /// </summary>
        private Task GlobalMouseHandler(object sender, MouseEventArgs e)
        {
            if (RevitDocument != null && RevitDocument is Document document)
            {
                // A UIDocument is built on every move just to reach the UI application needed for
                // the drawing-area check.
                var rvtApp = new UIDocument(document).Application;
                bool isOutsideBufferZone = WindowHandler.CheckIfCursorOutsideBufferZone(_rootElement);
                if (isOutsideBufferZone)
                {
                    bool isInsideDrawingArea = WindowHandler.CheckIfCursorInTheDrawingArea(rvtApp);
                    if (isInsideDrawingArea)
                    {
                        SetFocusLocked(true);
                        EditTextboxValues(this, true);

                        // Force update the binding source
                        BindingExpression textBoxBinding = BindingOperations.GetBindingExpression(this, System.Windows.Controls.TextBox.TextProperty);
                        BindingExpression valueBinding = BindingOperations.GetBindingExpression(this, InternalValueProperty);

                        textBoxBinding?.UpdateSource();
                        valueBinding?.UpdateSource();
                    }
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Parses Text into InternalValue and rewrites Text in canonical form. For example, "1,5"
        /// becomes "1.5" and is parsed; with OnlyNegative the positive result fails the sign check,
        /// IsParsed becomes false and, if additionalAction is true, the box blinks and refocuses.
        /// </summary>
        private void EditTextboxValues(EnvTextBox envTextBox, bool additionalAction)
        {
            if (!envTextBox.NeedToParseUnits)
                return;

            if (envTextBox.RevitDocument == null)
                return;

            if (!(envTextBox.RevitDocument is Document document))
                return;

            if (envTextBox.ItsDensity)
                return;

            if (string.IsNullOrEmpty(envTextBox.Text) && envTextBox.ZeroIfEmpty)
            {
                envTextBox.Text = "0";
            }

            // Если пусто, то не меняем ничего в модели, но сбрасываем флаг парсинга в true, чтобы 0 в модели не подсветился
            if (string.IsNullOrEmpty(envTextBox.Text))
            {
                // The guard matters: if InternalValue were already 0, assigning 0 would not fire
                // the callback and _updating would stay false, so the next external change would
                // skip reformatting.
                if (envTextBox.InternalValue != 0)
                {
                    envTextBox.SetUpdating(false);
                    envTextBox.InternalValue = 0;
                }

                envTextBox.IsParsed = true;
                return;
            }

            var converter = new clOldConnector(document);
            double internalValue = 0;
            // Commas become dots so both "1,5" and "1.5" are accepted as the same number.
            string str = envTextBox.Text.Replace(',', '.');

            // Пытаемся распознать число в текстбоксе
            bool canParse = TryParse(str, converter, document, envTextBox.UnitType, envTextBox.ParseBigLength, ref internalValue);

            // Если может распознать, проверяем на соответствие числовому типу
            if (canParse)
            {
                switch (envTextBox.PositiveNegative)
                {
                    case NumberType.OnlyPositive:
                        canParse = internalValue >= 0;
                        break;
                    case NumberType.OnlyNegative:
                        canParse = internalValue <= 0;
                        break;
                }
                // А также делаем дополнительные проверки, если они указаны
                if (canParse)
                {
                    // Only one extra check runs: AdditionalActions if set, otherwise the sender
                    // variant, which receives this box and the value.
                    if(envTextBox.AdditionalActions != null)
                        canParse = envTextBox.AdditionalActions.ExecuteWithResult(internalValue);
                    else if (envTextBox.AdditionalActionsSender != null)
                        canParse = envTextBox.AdditionalActionsSender.ExecuteWithResult(((object)this, internalValue));
                }
            }

            if (canParse)
            {
                // Same guard as in the empty case: the flag is cleared only when the assignment
                // will actually fire the change callback.
                if (internalValue != envTextBox.InternalValue)
                {
                    envTextBox.SetUpdating(false);
                    envTextBox.InternalValue = internalValue;
                }
                // Text is rewritten even when the value is unchanged, so input such as "1.50" is
                // normalized to the converter's format.
                envTextBox.Text = FormatValue(document, converter, internalValue, envTextBox.UnitType, envTextBox.ParseBigLength, envTextBox.ExactAccuracy, envTextBox.ItsDensity);
                envTextBox.IsParsed = true;
            }
            else
            {
                envTextBox.IsParsed = false;
                // Callers passing false, such as ManualUpdate and EditInternalValuesInTextbox,
                // only clear IsParsed without blinking or moving focus.
                if (additionalAction)
                {
                    // Shows the red textbox border if the value is not parsed.
                    DataGridCell ItsParentDataGridCell = null;
                    if (envTextBox.ItsGridTextBox)
                    {
                        ItsParentDataGridCell = EnvironmentTextBox.CommonTools.FindVisualParent<DataGridCell>(envTextBox);
                    }
                    CommonTools.BlinkError(envTextBox);
                    // Deferred so focus is taken back after the current focus change finishes; the
                    // cell is focused first so the grid stays on that row.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ItsParentDataGridCell?.Focus();
                        envTextBox.Focus();
                    }));
                }
            }
        }

        /// <summary>
        /// Handles an external change of InternalValue. If the new value passes the emptiness, sign
        /// and predicate checks, it is formatted into Text; otherwise the current text is parsed
        /// again silently. Both binding sources are then pushed.
        /// </summary>
        private void EditInternalValuesInTextbox() {
            if (!NeedToParseUnits)
                return;

            if (RevitDocument == null)
                return;

            if (!(RevitDocument is Document document))
                return;

            // Trace with empty text and ZeroIfEmpty false: canWork is false, so EditTextboxValues
            // runs, sees empty text and resets InternalValue from, say, 5 back to 0.
            bool canWork = !string.IsNullOrEmpty(Text) || ZeroIfEmpty;
            if (canWork)
            {
                switch (PositiveNegative)
                {
                    case NumberType.OnlyPositive:
                        canWork = InternalValue >= 0;
                        break;
                    case NumberType.OnlyNegative:
                        canWork = InternalValue <= 0;
                        break;
                }
                if (canWork)
                {
                    if (AdditionalActions != null)
                        canWork = AdditionalActions.ExecuteWithResult(InternalValue);
                }
            }

            var converter = new clOldConnector(document);
            if (canWork)
            {
                Text = FormatValue(document, converter, InternalValue, UnitType, ParseBigLength, ExactAccuracy, ItsDensity);
            }
            else
            {
                EditTextboxValues(this, false);
            }

            // Force update the binding source
            BindingExpression textBoxBinding = BindingOperations.GetBindingExpression(this, System.Windows.Controls.TextBox.TextProperty);
            BindingExpression valueBinding = BindingOperations.GetBindingExpression(this, InternalValueProperty);

            textBoxBinding?.UpdateSource();
            valueBinding?.UpdateSource();
        }

        /// <summary>
        /// Public way to set the value in internal units. A value rejected by the sign or predicate
        /// check only sets IsParsed false and leaves InternalValue and Text as they were.
        /// </summary>
        public void SetValueInInternalUnits(double newInternalValue)
        {
            if (!NeedToParseUnits)
                return;

            if (RevitDocument == null)
                return;

            if (!(RevitDocument is Document document))
                return;

            var converter = new clOldConnector(document);
            bool canWork = true;
            switch (PositiveNegative)
            {
                case NumberType.OnlyPositive:
                    canWork = newInternalValue >= 0;
                    break;
                case NumberType.OnlyNegative:
                    canWork = newInternalValue <= 0;
                    break;
            }
            if (canWork)
            {
                if (AdditionalActions != null)
                    canWork = AdditionalActions.ExecuteWithResult(newInternalValue);
            }

            if (canWork)
            {
                // _updating is not cleared here, so the change callback also runs
                // EditInternalValuesInTextbox before Text is formatted again below.
                InternalValue = newInternalValue;
                Text = FormatValue(document, converter, newInternalValue, UnitType, ParseBigLength, ExactAccuracy, ItsDensity);
                IsParsed = true;

                // Force update the binding source
                BindingExpression textBoxBinding = BindingOperations.GetBindingExpression(this, System.Windows.Controls.TextBox.TextProperty);
                BindingExpression valueBinding = BindingOperations.GetBindingExpression(this, InternalValueProperty);

                textBoxBinding?.UpdateSource();
                valueBinding?.UpdateSource();
            }
            else
            {
                IsParsed = false;
            }
        }

        /// <summary>
        /// Density values are multiplied by a fixed factor and shown with the STR_M2_PO_KSH suffix;
        /// all other values go to the converter, using FormatBig or a unit format with or without
        /// the accuracy step.
        /// </summary>
        private string FormatValue(Document rvtDoc, clOldConnector convertor, double internalValue, InternalUnitType unitType, bool parseBigLength, double accuracy, bool itsDensity)
        {
            if (itsDensity)
            {
                double area = internalValue * 10.76391041671;
                double areaRounded;
                if (accuracy <= 0)
                {
                    areaRounded = area;
                }
                else
                {
                    // Rounding is done in decimal to avoid binary drift. With area 12.34 and step
                    // 0.5: 24.68 rounds to 25, giving 12.5. Math.Round on decimal rounds halves to
                    // even, and a value outside decimal range throws OverflowException at the
                    // cast.
                    decimal doubleInDecimal = (decimal)area;
                    decimal valueStep = (decimal)accuracy;
                    areaRounded = (double)(Math.Round(doubleInDecimal / valueStep) * valueStep);
                }
                // Invariant culture keeps a dot as the separator whatever the UI culture is.
                return areaRounded.ToString(System.Globalization.CultureInfo.InvariantCulture) + $" {STR_M2_PO_KSH}";
            }
            else
            {
                if (unitType == 0 && parseBigLength)
                {
                    return convertor.FormatBig(rvtDoc, internalValue);
                }
                else
                {
                    if (accuracy > 0)
                    {
                        return convertor.Format(rvtDoc.GetUnits(), unitType, internalValue, accuracy);
                    }
                    else
                    {
                        return convertor.Format(rvtDoc.GetUnits(), unitType, internalValue);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the same branch as FormatValue, so text produced by FormatBig is read back by
        /// TryParseBig and unit-formatted text by the unit-based parser.
        /// </summary>
        private bool TryParse(string text, clOldConnector convertor, Document rvtDoc, InternalUnitType unitType, bool parseBigLength, ref double result)
        {
            if (unitType == 0 && parseBigLength)
            {
                return convertor.TryParseBig(rvtDoc, text, ref result);
            }
            else
            {
                return convertor.TryParse(text, rvtDoc.GetUnits(), unitType, ref result);
            }
        }

        /// <summary>
        /// Manual update of bindings, usefull if something goes wrong with the main binding system
        /// </summary>
        public void ManualUpdate() {
            // Parses with additionalAction false, so a bad value only clears IsParsed, and then
            // pushes both bindings regardless of the outcome.
            EditTextboxValues(this, false);

            // Force update the binding source
            BindingExpression textBoxBinding = BindingOperations.GetBindingExpression(this, System.Windows.Controls.TextBox.TextProperty);
            BindingExpression valueBinding = BindingOperations.GetBindingExpression(this, InternalValueProperty);

            textBoxBinding?.UpdateSource();
            valueBinding?.UpdateSource();
        }
    }

    /// <summary>
    /// Wraps a predicate on a double used as an extra validity check; ExecuteWithResult unboxes its
    /// parameter as double, so any other type throws InvalidCastException.
    /// </summary>
    public class RelayCommandWithResult : ICommand
    {
        private readonly Predicate<double> _canExecute;
        private readonly Predicate<double> _execute;
        public RelayCommandWithResult(Predicate<double> execute)
        {
            // A null predicate is refused at construction, so ExecuteWithResult never has to check
            // for null.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute((double)parameter);
        }

        public void Execute(object parameter)
        {
            throw new NotImplementedException();
        }

        public bool ExecuteWithResult(object parameter)
        {
            return _execute((double)parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Forwards to CommandManager.RequerySuggested, which WPF raises on input and focus
            // changes, instead of keeping its own subscriber list.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }

    /// <summary>
    /// Like RelayCommandWithResult, but the predicate receives the box together with the value as a
    /// named tuple.
    /// </summary>
    public class RelayCommandWithSender : ICommand
    {
        private readonly Func<(object Sender, double Value), bool> _canExecute;
        private readonly Func<(object Sender, double Value), bool> _execute;

        public RelayCommandWithSender(Func<(object Sender, double Value), bool> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(((object Sender, double Value))parameter);
        }

        public void Execute(object parameter)
        {
            throw new NotImplementedException();
        }

        public bool ExecuteWithResult(object parameter)
        {
            // A parameter that is not a boxed (object, double) tuple returns false instead of
            // throwing; EditTextboxValues passes (this, value), which matches.
            return parameter is ValueTuple<object, double> tempParameter ? _execute(tempParameter) : false;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
