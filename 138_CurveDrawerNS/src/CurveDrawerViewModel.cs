/*
 * Binds curve-drawing state to WPF through INotifyPropertyChanged: the document, the current curve
 * settings, the curve type, the arc radius and several enable flags. The setters are chained.
 * Setting CurrentCurveSettings pushes its CurveType through SelectedCurveType, which writes the
 * type back into the same settings and may copy the inscribed radius into ArcRadius. ArcRadius
 * then writes that radius back into the settings. SelectedCurveType and ArcRadius invoke
 * onSettingsChanged unless IsCurveSettingsOpened is true.
 */
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc;
using CurveDrawerNS.Misc;
using System;
using System.ComponentModel;
using Autodesk.Revit.DB;
using System.Collections.ObjectModel;
using System.Linq;

internal sealed partial class CurveDrawerViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// SelectedCurveType and ArcRadius invoke this while the settings panel is closed. When it is
    /// non-null, those setters also sync the inscribed radius whatever CurrentCurveType is.
    /// </summary>
    public Action onSettingsChanged;

    /// <summary>
    /// Assigning CurrentCurveSettings here runs its setter, so SelectedCurveType is taken from the
    /// new settings. onSettingsChanged is still null at this point, so no callback fires.
    /// </summary>
    public CurveDrawerViewModel(Document document)
    {
        Document = document;
        CurrentCurveSettings = new CurveSettings();
    }

    private Document _document;
    public Document Document
    {
        get { return _document; }
        set
        {
            _document = value;
            RaisePropertyChanged(nameof(Document));
        }
    }

    /// <summary>
    /// A new RelayCommand is built on every get, so two reads return different command instances.
    /// </summary>
    public RelayCommand<CurveSettings> ChangeCurveSettingsCommand
    {
        get
        {
            return new RelayCommand<CurveSettings>(obj => ChangeCurveSettings(obj));
        }
    }

    private bool _isEnabled = false;
    public bool IsEnabled
    {
        get { return _isEnabled; }
        set
        {
            _isEnabled = value;
            RaisePropertyChanged(nameof(IsEnabled));
        }
    }

    private bool _showAssociatedCurvePanel = false;
    public bool ShowAssociatedCurvePanel
    {
        get { return _showAssociatedCurvePanel; }
        set
        {
            _showAssociatedCurvePanel = value;
            RaisePropertyChanged(nameof(ShowAssociatedCurvePanel));
        }
    }

    // Current choose
    private CurveSettings _currentCurveSettings;
    public CurveSettings CurrentCurveSettings
    {
        get => _currentCurveSettings;
        set
        {
            // Null is replaced with fresh settings, so the property never holds null after a set.
            if (value == null)
            {
                value = new CurveSettings();
            }
            _currentCurveSettings = value;
            // The field is assigned before this call, so the writes SelectedCurveType makes (its
            // type and possibly the radius) land on the new settings object.
            SelectedCurveType = value.CurveType;
            RaisePropertyChanged();
        }
    }


    private EnvCurveType _currentCurveType = EnvCurveType.InscribedCurve;
    public EnvCurveType CurrentCurveType
    {
        get => _currentCurveType;
        set
        {
            // Line is never stored; it is coerced to InscribedCurve, so setting Line reads back as
            // InscribedCurve.
            if (value.Equals(EnvCurveType.Line))
                value = EnvCurveType.InscribedCurve;

            // The combobox is disabled only for FromReference; every other type enables it.
            IsEnabledCombobox = !value.Equals(EnvCurveType.FromReference);

            _currentCurveType = value;

            // Listeners get the coerced value, not the value that was passed in.
            ReportCurveTypeChanged(value);
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Items whose Name appears in DynamoIdentifierKey are filtered out once, when the collection
    /// is built. Replacing the collection through the setter raises no change notification.
    /// </summary>
    private ObservableCollection<AssociatedCurveTypeItem> _associatedCurveTypes
        = new ObservableCollection<AssociatedCurveTypeItem>(AllAssociatedCurveTypes.CurveTypes
                    .Where(i => !DynamoIdentifierKey.Contains(i.Name)));
    /// <summary>
    /// <inheritdoc cref="AllAssociatedCurveTypes.CurveTypes"/>
    /// </summary>
    public ObservableCollection<AssociatedCurveTypeItem> AssociatedCurveTypes
    {
        get { return _associatedCurveTypes; }
        set { _associatedCurveTypes = value; }
    }

    private AssociatedSpiralType _selectedCurveType = AssociatedSpiralType.Arc;
    public AssociatedSpiralType SelectedCurveType
    {
        get => _selectedCurveType;
        set
        {
            _selectedCurveType = value;

            if(CurrentCurveSettings is not null)
                CurrentCurveSettings.CurveType = value;

            // The radius is synced only when the settings have inscribed options and either the
            // type is InscribedCurve or a callback is attached. Assigning ArcRadius runs its
            // setter, which writes the same radius back and can invoke onSettingsChanged a second
            // time for one type change.
            if (CurrentCurveSettings?.InscribedCreationOptions is not null
                && (CurrentCurveType.Equals(EnvCurveType.InscribedCurve) || onSettingsChanged != null))
            {
                ArcRadius = CurrentCurveSettings.InscribedCreationOptions.Radius;
            }

            // While the settings panel is open, changes are not reported through the callback.
            if (!IsCurveSettingsOpened)
                onSettingsChanged?.Invoke();

            RaisePropertyChanged();
        }
    }

    private double _arcRadius;
    public double ArcRadius
    {
        get => _arcRadius;
        set
        {
            _arcRadius = value;
            // Uses the same condition as SelectedCurveType, so the radius shown here and the
            // radius stored in the settings stay in step.
            if (CurrentCurveSettings?.InscribedCreationOptions is not null
                && (CurrentCurveType.Equals(EnvCurveType.InscribedCurve)
                || onSettingsChanged != null))
            {
                CurrentCurveSettings.InscribedCreationOptions.Radius = value;
            }

            if (!IsCurveSettingsOpened)
                onSettingsChanged?.Invoke();

            RaisePropertyChanged();
        }
    }

    private bool _isEnabledRadius = false;
    public bool IsEnabledRadius
    {
        get { return _isEnabledRadius; }
        set
        {
            _isEnabledRadius = value;
            RaisePropertyChanged(nameof(IsEnabledRadius));
        }
    }


    private bool _isEnabledCombobox = false;
    public bool IsEnabledCombobox
    {
        get { return _isEnabledCombobox; }
        set
        {
            _isEnabledCombobox = value;
            RaisePropertyChanged(nameof(IsEnabledCombobox));
        }
    }


    /// <summary>
    /// Acts as the gate for onSettingsChanged in the SelectedCurveType and ArcRadius setters.
    /// </summary>
    private bool _isCurveSettingsOpened = false;
    public bool IsCurveSettingsOpened
    {
        get => _isCurveSettingsOpened;
        set
        {
            _isCurveSettingsOpened = value;
            RaisePropertyChanged(nameof(IsCurveSettingsOpened));
        }
    }
}
