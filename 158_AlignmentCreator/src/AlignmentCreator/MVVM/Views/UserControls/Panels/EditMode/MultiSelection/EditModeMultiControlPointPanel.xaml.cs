/*
 * Edits the arc radius and elevation shared by several selected control points. The panel sits on
 * top of an ElevationCurveSettingsViewModel, which is also its DataContext and supplies the
 * elevation base. The user types in model units. On lost focus, the text is parsed to internal
 * units and written to the edit-mode controller. For elevation, the base elevation is added first.
 * The Update methods go the other way: they take invariant-culture internal values, subtract the
 * base, and display the result. The status text is shown as it is and takes no part in the round
 * trip.
 */
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;
using AlignmentCreator.Others;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels.EditMode.MultiSelection;

public partial class EditModeMultiControlPointPanel : UserControl
{
    #region Public and Private Properties
    private readonly Document doc;
    private readonly Common.Modes.EditMode.Management.EditMode editMode;
    /// <summary>
    /// Created in the constructor and set as DataContext; the elevation handlers read
    /// SelectedElevationBase through DataContext instead of through this field.
    /// </summary>
    internal ElevationCurveSettingsViewModel viewModel;
    #endregion
    
    #region Constructor
    public EditModeMultiControlPointPanel(Document doc, Common.Modes.EditMode.Management.EditMode editMode)
    {
        this.doc = doc;
        this.editMode = editMode;
        
        InitializeComponent();
        viewModel = new ElevationCurveSettingsViewModel(doc, editMode);
        DataContext = viewModel;
        // Runs last so the text boxes from InitializeComponent and the DataContext are both in
        // place.
        SetDefaultData();
    }
    #endregion
    
    public void SetSelectedControlPointsCount(int count) => SelectedControlPointsNumberTextBlock.Text = count.ToString();

    public void SetDefaultData()
    {
        // Converts an internal zero to model units; the same value seeds both the radius box and
        // the elevation box.
        double arcRadiusDefault = AlignmentSetup.Connector.ConvertFromInternalUnits(doc, 0, InternalUnitType.POINT);
        arcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(
            arcRadiusDefault.ToString().Replace(',', '.'), 
            AlignmentSetup.Units, 
            InternalUnitType.POINT);
        elevationTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(
            arcRadiusDefault.ToString().Replace(',', '.'),      
            AlignmentSetup.Units, 
            InternalUnitType.POINT);
    }
    
    #region Events Handlers
    private void OnMouseLeaveBorder(object sender, System.Windows.Input.MouseEventArgs e)
    {
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(elevationTextBox), null);
        Keyboard.ClearFocus();
    }

    private void SelectAllTextboxOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is TextBox textbox)
            textbox.SelectAll();
    }
    
    private void OnEditModeTextboxLostFocus(object sender, RoutedEventArgs e)
    {
        // Skips handling when the box still shows the status text, compared case-insensitively, so
        // that text is never parsed or written to the controller.
        if (sender is not TextBox textBox || textBox.Text.ToLower().Equals(
                AlignmentSetup.StatusTextPrimary.ToLower()))
            return;

        double valueInInternal = 0;
        bool canParse = AlignmentSetup.Connector.TryParse(
            textBox.Text.Replace(',', '.'), 
            AlignmentSetup.Units, 
            InternalUnitType.POINT, 
            out valueInInternal);

        // Text boxes are told apart by Name, since one handler serves both.
        if (textBox.Name.Equals(arcRadiusTextBox.Name))
        {
            if (!canParse)
            {
                WindowTools.BlinkError(arcRadiusTextBox);
                return;
            }

            // Negative radii are made positive, so "-3" is stored and redisplayed as 3.
            if (valueInInternal < 0)
                valueInInternal = Math.Abs(valueInInternal);
        }
        else if (textBox.Name.Equals(elevationTextBox.Name))
        {
            if (!canParse)
            {
                WindowTools.BlinkError(elevationTextBox);
                return;
            }
        }

        // Converted back to model units and re-formatted so the box shows the normalised value.
        double valueInModelUnits = AlignmentSetup.Connector.ConvertFromInternalUnits(
            doc, 
            valueInInternal, 
            InternalUnitType.POINT);
        textBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(
            valueInModelUnits.ToString().Replace(',', '.'), 
            AlignmentSetup.Units, 
            InternalUnitType.POINT);
        textBox.SelectionStart = textBox.Text.Length;
        textBox.SelectionLength = 0;
        
        if (textBox.Name.Equals(arcRadiusTextBox.Name))
        {
            // The radius is stored as entered, in internal units, with no base offset.
            editMode._controller.ControlPointArcRadius = valueInInternal;
        }
        else if (textBox.Name.Equals(elevationTextBox.Name))
        {
            // The typed value is relative to the chosen elevation base; for example, 2 typed with
            // a base at 10 is sent to the controller as 12.
            double elevationInDouble = valueInInternal;
            
            // Calculate elevation according to SelectedElevationBase chosen by user
            if (DataContext is ElevationCurveSettingsViewModel ecpvm &&
                ecpvm?.SelectedElevationBase?.Elevation is not null)
                elevationInDouble += ecpvm?.SelectedElevationBase?.Elevation ?? 0;
            
            editMode._controller.ControlPointElevation = elevationInDouble;
            
            // Enable relative elevation combobox
            elevationOptionsComboBox.IsEnabled = true;
        }
    }

    /// <summary>
    /// stringValue is either the status text or an internal-unit number written with the invariant
    /// culture; a number that fails to parse is shown as 0.
    /// </summary>
    public void UpdateArcRadiusField(string stringValue, bool disableField = false)
    {
        if (!stringValue.Equals(AlignmentSetup.StatusTextPrimary))
        {
            double internalUnitDouble = 0;

            try
            {
                internalUnitDouble = double.Parse(stringValue.Replace(',', '.'),  
                    System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                // ignored
            }
            
            // Converts against editMode.Alignment rather than doc, unlike the other conversions in
            // this panel.
            double metricInModelUnits = AlignmentSetup.Connector.ConvertFromInternalUnits(
                editMode.Alignment, 
                internalUnitDouble, 
                InternalUnitType.POINT);

            arcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(
                metricInModelUnits.ToString().Replace(',', '.'),      
                AlignmentSetup.Units, 
                InternalUnitType.POINT);
        }
        else
        {
            arcRadiusTextBox.Text = stringValue;
        }
        
        // A disabled field is centred and read-only; an enabled one is right-aligned for numbers.
        arcRadiusTextBox.TextAlignment = disableField ? TextAlignment.Center : TextAlignment.Right;
        arcRadiusTextBox.IsEnabled = !disableField;
    }

    /// <summary>
    /// Inverse of the elevation branch of the lost-focus handler: an absolute internal elevation is
    /// shown relative to the chosen base.
    /// </summary>
    public void UpdateElevationField(string stringValue, bool disableField = false)
    {
        if (!stringValue.Equals(AlignmentSetup.StatusTextPrimary))
        {
            double internalUnitDouble = 0;

            try
            {
                internalUnitDouble = double.Parse(stringValue.Replace(',', '.'),  
                    System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                // ignored
            }

            // With no DataContext, the method returns before changing the text, alignment or
            // enabled state.
            if (this == null || DataContext == null)
                return;

            try
            {
                var ecpvm = (ElevationCurveSettingsViewModel)DataContext;

                // Subtracts the base so that, for example, an elevation of 12 with a base at 10
                // shows as 2; a failed cast is swallowed and the absolute value is shown.
                if (ecpvm?.SelectedElevationBase?.Elevation is not null)
                    internalUnitDouble -= (double)ecpvm?.SelectedElevationBase?.Elevation;
            }
            catch
            {
                // ignored
            }
            
            double metricInModelUnits = AlignmentSetup.Connector.ConvertFromInternalUnits(
                doc, 
                internalUnitDouble, 
                InternalUnitType.POINT);

            elevationTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(
                metricInModelUnits.ToString().Replace(',', '.'),      
                AlignmentSetup.Units, 
                InternalUnitType.POINT);
            
            // Enable relative elevation combobox
            elevationOptionsComboBox.IsEnabled = true;
        }
        else
        {
            // The status text is shown verbatim, and the base selector is disabled because there
            // is no single value to offset.
            elevationTextBox.Text = stringValue;
            
            // Disable relative elevation combobox
            elevationOptionsComboBox.IsEnabled = false;
        }
        
        elevationTextBox.TextAlignment = disableField ? TextAlignment.Center : TextAlignment.Right;
        elevationTextBox.IsEnabled = !disableField;
    }
    
    private void ApplyButtonOnClick(object sender, RoutedEventArgs e)
    {
        // Delegates applying the curve settings to the view model; nothing happens if DataContext
        // is some other type.
        if (DataContext is not ElevationCurveSettingsViewModel ecpvm) return;
        
        ecpvm.EditCurveSettings();
    }
    #endregion
}
