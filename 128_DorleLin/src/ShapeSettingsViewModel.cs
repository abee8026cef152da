/*
 * View model for the shape-by-topography dialog. It exposes selection counts, the relative
 * elevation text, option flags, the alignment face list and the two colour-button brushes.
 * Relative elevation is validated through IDataErrorInfo using the length units of the bound Revit
 * document. The Apply, Cancel and colour-picker actions do not return a result directly. Instead
 * they record an EscSender in InteractionState, simulate an Esc key press and, for Apply and
 * Cancel, close the view. Some setters keep linked flags consistent: the conform/project pair is
 * mutually exclusive, and structural-layer alignment disables the additional elevation.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DorleLin.Annotations;
using DorleLin.Common;
using DorleLin.Entities.MultilangManagerNS;
using DorleLin.MVVM.VM;
using DorleLin.MVVM.View;
using ShapeByTopography;
using Color = Autodesk.Revit.DB.Color;

sealed class ShapeSettingsViewModel : INotifyPropertyChanged, IDataErrorInfo
{
    private bool isAdditionalElevationEnabled;
    private bool isAlignToStructuralLayer;
    private RelayCommand<ICloseable> _applyCommand;

    private RelayCommand<ICloseable> _cancelCommand;

    private string topoText;
    private string slabText;
    private bool isOkButtonEnabled;
    /// <summary>
    /// Set to true by the RelativeElevation setter on every assignment, even when the value is
    /// unchanged.
    /// </summary>
    public bool relativeElevationEdited;
    private string relativeElevation;
    private bool isIncludePoints;
    private int elementCountTopo;
    private int elementCountSlab;
    private int accuracyValue;
    private double angleValue;
    private bool isConformCurve;
    private bool isSimplifySlops;
    private bool isJoinSlab;
    private string isAfter24;
    private bool isProjectToSide;
    private readonly IColorResolver colorChanger;
    private readonly ILocalizer multiLanManager;
    private EventHandler refreshRequested;

    /// <summary>
    /// Each read of the property creates a new RelayCommand that wraps ShowColorPicker.
    /// </summary>
    public RelayCommand<ColorKey> ShowColorPickerCommand =>
        new RelayCommand<ColorKey>(ShowColorPicker);

    /// <summary>
    /// Seeds the dialog with the colour of the matching button brush; cancelling leaves everything
    /// unchanged. On OK, the button brush and the colour resolver both receive the new colour.
    /// InteractionState is updated before PressKey.Esc, so any code that reads it in response to
    /// the key sees ChangeSelectionColor and the chosen key.
    /// </summary>
    private void ShowColorPicker(ColorKey selectionType)
    {
        using (ColorSelectionDialog selectionDialog = new ColorSelectionDialog())
        {
            selectionDialog.OriginalColor = GetRevitColor(selectionType);
            if (selectionDialog.Show().Equals(ItemSelectionDialogResult.Canceled)) return;
            SetRevitColor(selectionDialog.SelectedColor, selectionType);
            InteractionState.SetEscSender(EscSender.ChangeSelectionColor);
            InteractionState.SetColorKey(selectionType);
            colorChanger.SetColor(selectionDialog.SelectedColor, selectionType);
            PressKey.Esc();
        }
    }

    /// <summary>
    /// Only ColorKey.Topo updates the topo brush; every other key writes the slab brush.
    /// </summary>
    private void SetRevitColor(Color color, ColorKey selectionTypes)
    {
        var brush = ConvertColorToSolidColorBrush(color);
       
        if (selectionTypes.Equals(ColorKey.Topo)) { TopoButtonBrush = brush; return; }  
        SlabButtonBrush = brush;
    }

    /// <summary>
    /// Reads the brush for the key, using the same Topo-or-slab split as SetRevitColor. The brush
    /// must already be set, because ToColor dereferences it.
    /// </summary>
    private Color GetRevitColor(ColorKey selectionTypes)
    {
        System.Windows.Media.SolidColorBrush brush =
            selectionTypes.Equals(ColorKey.Topo) ? TopoButtonBrush : SlabButtonBrush;
        return ToColor(brush);
    }
    /// <summary>
    /// Color.FromRgb sets alpha to 255, so the resulting brush is always opaque.
    /// </summary>
    private System.Windows.Media.SolidColorBrush ConvertColorToSolidColorBrush(Color color)
    {
        return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(
            color.Red,
            color.Green,
            color.Blue));
    }
    /// <summary>
    /// Copies only red, green and blue; any alpha on the brush is dropped.
    /// </summary>
    public Color ToColor(System.Windows.Media.SolidColorBrush solidColorBrush)
    {
        return new Color(solidColorBrush.Color.R,
            solidColorBrush.Color.G,
            solidColorBrush.Color.B);
    }
    public Document document;
    public SelectionView view;
    /// <summary>
    /// Raising RelativeElevation when the document changes makes bindings query it again. That
    /// reruns the IDataErrorInfo check, which depends on the document's units.
    /// </summary>
    public Document Document
    {
        get => document;
        set
        {
            document = value;
            RaisePropertyChanged(nameof(RelativeElevation));
        }
    }

    /// <summary>
    /// Commas become dots before reformatting, so "1,5" is handed over as "1.5". The reformatted
    /// text goes through the RelativeElevation setter, which also sets relativeElevationEdited.
    /// </summary>
    private void ChangeTextToExternalUnitFormat(object obj)
    {
        clOldConnector connector = new clOldConnector(document);
        RelativeElevation = connector.ChangeTextToExternalUnitFormat(RelativeElevation.Replace(',', '.'), document.GetUnits(), InternalUnitType.Length);
    }
    public bool IsAdditionalElevationEnabled
    {
        get => isAdditionalElevationEnabled;
        set
        {
            isAdditionalElevationEnabled = value;
            RaisePropertyChanged(nameof(IsAdditionalElevationEnabled));
        }
    }

    private bool GetIsAdditionalElevationEnabledValue()
    {
        return !IsAlignToStructuralLayer;
    }

    /// <summary>
    /// Turning alignment on disables additional elevation, and turning it off enables it again,
    /// through the IsAdditionalElevationEnabled setter.
    /// </summary>
    public bool IsAlignToStructuralLayer {
        get => isAlignToStructuralLayer;
        set
        {
            isAlignToStructuralLayer = value;
            IsAdditionalElevationEnabled = GetIsAdditionalElevationEnabledValue();
            RaisePropertyChanged(nameof(IsAlignToStructuralLayer));
        }
    }



    public RelayCommand<ICloseable> ApplyCommand
    {
        get => _applyCommand;
        set => _applyCommand = value;
    }

    public RelayCommand<ICloseable> CancelCommand
    {
        get => _cancelCommand;
        set => _cancelCommand = value;
    }

    private readonly RelayCommand changeTextToExternalUnitFormatCommand;
    public RelayCommand ChangeTextToExternalUnitFormatCommand => changeTextToExternalUnitFormatCommand;

    /// <summary>
    /// Reassigning IsOkButtonEnabled to its own value forces its setter to recompute the state from
    /// the two counts.
    /// </summary>
    public string TopoText {
        get => topoText;
        set
        {
            topoText = value;
            RaisePropertyChanged(nameof(TopoText));
            IsOkButtonEnabled = isOkButtonEnabled;
        }
    }

    private System.Windows.Media.SolidColorBrush topoButtonBrush;
    public System.Windows.Media.SolidColorBrush TopoButtonBrush {
        get => topoButtonBrush;
        set
        {
            topoButtonBrush = value;
            RaisePropertyChanged(nameof(TopoButtonBrush));
        }
    }
    private System.Windows.Media.SolidColorBrush slabButtonBrush;
    public System.Windows.Media.SolidColorBrush SlabButtonBrush
    {
        get => slabButtonBrush;
        set
        {
            slabButtonBrush = value;
            RaisePropertyChanged(nameof(SlabButtonBrush));
        }
    }
    public string SlabText
    {
        get => slabText;
        set
        {
            slabText = value;
            RaisePropertyChanged(nameof(SlabText));
            IsOkButtonEnabled = isOkButtonEnabled;
        }
    }

    /// <summary>
    /// The incoming value is ignored. The button is enabled only when both texts are non-blank and
    /// each converts to a number above 0. For example, TopoText "3" with SlabText "0" gives false.
    /// Non-numeric text makes Convert.ToInt32 throw FormatException.
    /// </summary>
    public bool IsOkButtonEnabled
    {
        get => isOkButtonEnabled;
        set
        {
            if (string.IsNullOrWhiteSpace(TopoText) ||
                string.IsNullOrWhiteSpace(SlabText)) 
                value = false;
            else
                value = Convert.ToInt32(TopoText) > 0 && Convert.ToInt32(SlabText) > 0;
            isOkButtonEnabled = value;
            RaisePropertyChanged(nameof(IsOkButtonEnabled));
        }
    }

    public string RelativeElevation
    {
        get => relativeElevation;
        set
        {
            relativeElevationEdited = true;
            relativeElevation = value;
            RaisePropertyChanged(nameof(RelativeElevation));
        }
    }

    /// <summary>
    /// Clearing the flag resets the angle to 0 through the field and announces AngleValue. Setting
    /// the flag leaves the angle untouched.
    /// </summary>
    public bool IsIncludePoints
    {
        get => isIncludePoints;
        set
        {
            isIncludePoints = value;
            if (!value)
            {
                angleValue = 0.0;
                RaisePropertyChanged(nameof(AngleValue));
            }

            RaisePropertyChanged(nameof(IsIncludePoints));
        }
    }
    public int ElementCountTopo
    {
        get => elementCountTopo;
        set
        {
            elementCountTopo = value;
            RaisePropertyChanged(nameof(ElementCountTopo));
        }
    }

    public int ElementCountSlab
    {
        get => elementCountSlab;
        set
        {
            elementCountSlab = value;
            RaisePropertyChanged(nameof(ElementCountSlab));
        }
    }

    public int AccuracyValue {
        get => accuracyValue;
        set
        {
            accuracyValue = value;
            RaisePropertyChanged(nameof(AccuracyValue));
        }
    }
    public double AngleValue {
        get => angleValue;
        set
        {
            angleValue = value;
            RaisePropertyChanged(nameof(AngleValue));
        }
    }

    /// <summary>
    /// Writes the partner field directly instead of its setter, because the two setters would
    /// otherwise call each other endlessly. Both names are then raised.
    /// </summary>
    public bool IsConformCurve
    {
        get => isConformCurve;
        set
        {
            isConformCurve = value;
            isProjectToSide = !value;
            RaisePropertyChanged(nameof(IsConformCurve));
            RaisePropertyChanged(nameof(IsProjectToSide));
        }
    }

    public bool IsSimplifySlops
    {
        get => isSimplifySlops;
        set
        {
            isSimplifySlops = value;
            RaisePropertyChanged(nameof(IsSimplifySlops));
        }
    }

    public bool IsJoinSlab
    {
        get => isJoinSlab;
        set
        {
            isJoinSlab = value;
            RaisePropertyChanged(nameof(IsJoinSlab));
        }
    }


    public string IsAfter24
    {
        get => isAfter24;
        set
        {
            isAfter24 = value;
            RaisePropertyChanged(nameof(IsAfter24));
        }
    }

    /// <summary>
    /// Mirror of IsConformCurve: exactly one of the two flags is true after either setter runs.
    /// </summary>
    public bool IsProjectToSide
    {
        get => isProjectToSide;
        set
        {
            isProjectToSide = value;
            isConformCurve = !value;
            RaisePropertyChanged(nameof(IsProjectToSide));
            RaisePropertyChanged(nameof(IsConformCurve));
        }
    }

    /// <summary>
    /// Same sequence as Apply, with only the recorded EscSender differing. The view is closed only
    /// if one was assigned.
    /// </summary>
    private void Cancel(ICloseable closeable)
    {
        InteractionState.SetEscSender(EscSender.Cancel);
        PressKey.Esc();
        view?.Close();

    }

    private void Apply(ICloseable closeable)
    {
        InteractionState.SetEscSender(EscSender.Apply);
        PressKey.Esc();
        view?.Close();
    }

    #region Implementation of INotifyPropertyChanged

    public event PropertyChangedEventHandler PropertyChanged;


    [NotifyPropertyChangedInvocator]
    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    /// <summary>
    /// Invokes the delegate without a null check, so AddRefreshRequested must have added a handler
    /// first; otherwise this throws NullReferenceException.
    /// </summary>
    public void RaiseRefreshRequested()
    {
        refreshRequested(this, new EventArgs());
    }

    public void AddRefreshRequested(EventHandler handler)
    {
        refreshRequested += handler;
    }

    public void RemoveRefreshRequested(EventHandler handler)
    {
        refreshRequested -= handler;
    }


    #region Implementation of IDataErrorInfo

    public string Error => null;


    /// <summary>
    /// Only RelativeElevation is validated. An invalid value returns the translated error text, and
    /// an empty string means no error for every other property.
    /// </summary>
    public string this[string columnName]
    {
        get
        {
            if (columnName == nameof(RelativeElevation))
            {
                if (!IsRelativeElevationValid())
                {
                    return multiLanManager.Translate2(MultiLangKey.TxtWrongElevationValueText);
                }
            }
            return string.Empty;
        }

    }

    /// <summary>
    /// Blank text counts as valid, meaning no additional elevation.
    /// </summary>
    public bool IsRelativeElevationValid()
    {
        if (string.IsNullOrWhiteSpace(RelativeElevation)) return true;
        return ParseElevation(RelativeElevation).HasValue;
    }

    /// <summary>
    /// Document must be set; it returns null if the document is no longer valid or the text does
    /// not parse. The text is first converted to the document's external length format, then parsed
    /// with the same units; the number returned is what TryParse writes into elevation.
    /// </summary>
    public double? ParseElevation(string relativeElevationText)
    {
        if (!Document.IsValidObject)
            return null;
        clOldConnector connector = new clOldConnector(Document);
        relativeElevationText = connector.ChangeTextToExternalUnitFormat(relativeElevationText, Document.GetUnits(), InternalUnitType.Length);
        double elevation = 0.0;
        if (connector.TryParse(relativeElevationText, Document.GetUnits(), InternalUnitType.Length, ref elevation))
            return elevation;
        return null;
    }

    #endregion


    #region AlignFaceItemSettings
    public ObservableCollection<AlignFaceItem> AlignFaceItems { get; set; }
    /// <summary>
    /// Static, so the last selected face type is shared by every instance and outlives each dialog.
    /// </summary>
    public static AlignFaceItem.AlignFaceType lastAlignFaceType;


    /// <summary>
    /// Requires AlignFaceItems to be assigned before the call. It appends the four face options in
    /// a fixed order, so calling it twice duplicates them. It then selects FinishTop.
    /// </summary>
    public void LoadAlignFaceItems()
    {
        AlignFaceItems.Add(new AlignFaceItem(this.multiLanManager.Translate2(MultiLangKey.FinishFaceTop), 
            AlignFaceItem.AlignFaceType.FinishTop));
        AlignFaceItems.Add(new AlignFaceItem(this.multiLanManager.Translate2(MultiLangKey.FinishFaceBottom),
            AlignFaceItem.AlignFaceType.FinishBottom));
        AlignFaceItems.Add(new AlignFaceItem(this.multiLanManager.Translate2(MultiLangKey.CoreTop),
            AlignFaceItem.AlignFaceType.CoreTop));
        AlignFaceItems.Add(new AlignFaceItem(this.multiLanManager.Translate2(MultiLangKey.CoreBottom),
            AlignFaceItem.AlignFaceType.CoreBottom));
        SelectedAlignFaceItem = AlignFaceItems.FirstOrDefault(t => t.AlignFaceItemType.Equals(AlignFaceItem.AlignFaceType.FinishTop));
    }
    private AlignFaceItem selectedAlignFaceItem;

    /// <summary>
    /// The setter reads value.AlignFaceItemType, so assigning null throws. Each assignment also
    /// updates the static lastAlignFaceType.
    /// </summary>
    public AlignFaceItem SelectedAlignFaceItem
    {
        get => selectedAlignFaceItem;
        set
        {
            selectedAlignFaceItem = value;
            lastAlignFaceType = value.AlignFaceItemType;
            RaisePropertyChanged(nameof(SelectedAlignFaceItem));
            IsOkButtonEnabled = isOkButtonEnabled;
        }
    }

    #endregion

}
