/*
 * Holds the curve-settings state for a WPF panel, and each setter raises PropertyChanged so
 * bindings refresh. CurrentCurveSettings, SelectedCurveType and ArcRadius keep each other in sync.
 * Assigning settings copies their curve type into SelectedCurveType, which writes it back into the
 * settings and reloads the inscribed radius, and ArcRadius writes the radius back. Those two
 * setters invoke CurveSettingsChanged except while the modal settings dialog is open, a state
 * OpenCurveSettingsWindow flags around ShowDialog. Changing the curve type switches the combo box
 * on or off and informs the alignment tools controller.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc;
using CurveDrawerNS.Entities.MainWindowNS.MVVM.View.Others.AlignmentToolsViews.Windows;
using CurveDrawerNS.Misc;
using Visibility = System.Windows.Visibility;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveSettingsViewModel2 : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged([CallerMemberName] string prop = null)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }


    public Autodesk.Revit.DB.Document Document
    {
        get => document;
        set
        {
            document = value;
            this.RaisePropertyChanged(nameof(this.Document));
        }
    }
    private Autodesk.Revit.DB.Document document;


    /// <summary>
    /// A new command is built on each read. Running it opens the dialog, and its result goes
    /// through the CurrentCurveSettings setter, so the type and radius sync and the change callback
    /// still run.
    /// </summary>
    public RelayCommand<CurveSettings> ChangeCurveSettingsCommand =>
        new RelayCommand<CurveSettings>(
                                 x => this.CurrentCurveSettings = this.OpenCurveSettingsWindow(x));


    public bool IsEnabled
    {
        get => IsEnabled_;
        set
        {
            IsEnabled_ = value;
            this.RaisePropertyChanged(nameof(IsEnabled));
        }
    }
    bool IsEnabled_ = false;


    public bool ShowAssociatedCurvePanel
    {
        get => ShowAssociatedCurvePanel_;
        set
        {
            ShowAssociatedCurvePanel_ = value;
            this.RaisePropertyChanged(nameof(ShowAssociatedCurvePanel));
        }
    }
    bool ShowAssociatedCurvePanel_ = false;


    public CurveSettings CurrentCurveSettings
    {
        get => currentCurveSettings;
        set
        {
            // A null assignment is replaced by fresh settings, so currentCurveSettings is never
            // null after any assignment.
            if( value == null ) value = new CurveSettings();

            currentCurveSettings = value;
            // The field is stored first, so the SelectedCurveType setter writes the type and
            // radius into the new settings and not into the old ones.
            this.SelectedCurveType = value.CurveType;
            this.RaisePropertyChanged(nameof(CurrentCurveSettings));
        }
    }
    CurveSettings currentCurveSettings;


    public EnvCurveType CurrentCurveType
    {
        get => CurrentCurveType_;
        set
        {
            // Line is stored as InscribedCurve; for example, assigning Line raises the change for
            // InscribedCurve.
            if( value.Equals(EnvCurveType.Line) )
                value = EnvCurveType.InscribedCurve;

            // The combo box is disabled only for FromReference.
            this.IsEnabledCombobox = !value.Equals(EnvCurveType.FromReference);
            CurrentCurveType_ = value;

            this.NotifyAlignmentTools(value);

            this.RaisePropertyChanged(nameof(CurrentCurveType));
        }
    }
    EnvCurveType CurrentCurveType_ = EnvCurveType.InscribedCurve;


    /// <summary>
    /// Undefined goes to OnCurveTypeChanged and every other type to ResetCurveSelection; nothing
    /// happens when no controller instance exists.
    /// </summary>
    void NotifyAlignmentTools( EnvCurveType value )
    {
        if( value.Equals(EnvCurveType.Undefined) ) 
            AlignmentToolsController.Instance?.OnCurveTypeChanged(value);

        else
            AlignmentToolsController.Instance?.ResetCurveSelection(value);
    }


    public ObservableCollection<AssociatedCurveTypeItem> AssociatedCurveTypes
    {
        get => AssociatedCurveTypes_;
        set => AssociatedCurveTypes_ = value;
    }
    /// <summary>
    /// Starts with only the entries whose IsVisible is true.
    /// </summary>
    ObservableCollection<AssociatedCurveTypeItem> AssociatedCurveTypes_ =
        new ObservableCollection<AssociatedCurveTypeItem>
            (AllAssociatedCurveTypes.CurveTypes
                                    .Where(x => x.IsVisible));


    public AssociatedSpiralType SelectedCurveType
    {
        get => SelectedCurveType_;
        set
        {
            this.SelectedCurveType_ = value;

            if( this.currentCurveSettings != null )
                this.CurrentCurveSettings.CurveType = value; 

            // The radius is loaded only when the settings carry inscribed options and either the
            // type is InscribedCurve or a change handler is attached.
            if (this.currentCurveSettings?.InscribedCreationOptions != null 
                 &&
                (this.CurrentCurveType.Equals(EnvCurveType.InscribedCurve)
                 ||
                  this.CurveSettingsChanged != null)
                  )
                  this.ArcRadius = this.currentCurveSettings.InscribedCreationOptions.Radius;

            // Suppressed while the dialog is open, so edits made on the clone inside it don't
            // trigger the handler.
            if (!this.IsCurveSettingsOpened)
                this.CurveSettingsChanged?.Invoke();

            this.RaisePropertyChanged(nameof(SelectedCurveType));
        }
    }
    AssociatedSpiralType SelectedCurveType_ =
        AssociatedSpiralType.Arc;


    public double ArcRadius
    {
        get => arcRadius;
        set
        {
            arcRadius = value;

            // The same condition as in SelectedCurveType decides whether the radius is written
            // back into the inscribed options.
            if( this.currentCurveSettings?.InscribedCreationOptions != null &&
                ( this.CurrentCurveType.Equals(EnvCurveType.InscribedCurve)
                 ||
                  this.CurveSettingsChanged != null )
              )
                this.currentCurveSettings.InscribedCreationOptions.Radius = value;

            if (!this.IsCurveSettingsOpened)
                this.CurveSettingsChanged?.Invoke();

            this.RaisePropertyChanged(nameof(ArcRadius));
        }
    }
    double arcRadius = 0;


    public bool IsEnabledRadius
    {
        get => isEnabledRadius;
        set
        {
            isEnabledRadius = value;
            this.RaisePropertyChanged(nameof(IsEnabledRadius));
        }
    }
    bool isEnabledRadius = false;


    public bool IsEnabledCombobox
    {
        get => isEnabledCombobox;
        set
        {
            isEnabledCombobox = value;
            this.RaisePropertyChanged(nameof(IsEnabledCombobox));
        }
    }
    bool isEnabledCombobox = false;


    public bool IsCurveSettingsOpened
    {
        get => IsCurveSettingsOpened_;
        set
        {
            IsCurveSettingsOpened_ = value;
            this.RaisePropertyChanged(nameof(IsCurveSettingsOpened));
        }
    }
    bool IsCurveSettingsOpened_ = false;


    /// <summary>
    /// A public single-delegate field. Assigning it replaces any earlier handler, and its presence
    /// also enables the radius sync above.
    /// </summary>
    public Action CurveSettingsChanged;


    /// <summary>
    /// The dialog edits a clone, so Cancel leaves cur untouched. When IsOk is false, cur itself
    /// comes back and is reassigned.
    /// </summary>
    CurveSettings OpenCurveSettingsWindow( CurveSettings cur )
    {
        CurveSettingsWindow window = new CurveSettingsWindow();
        CurveSettingsViewModel vm = new CurveSettingsViewModel(this.document ,
                                                                cur.Clone());

        window.DataContext = vm;
        this.IsCurveSettingsOpened = true;

        window.ShowDialog();

        this.IsCurveSettingsOpened = false;


        return !window.IsOk ? cur : vm.CurveSettings;
    }


    /// <summary>
    /// The initializer assigns backing fields directly, so the clone raises no PropertyChanged and
    /// triggers no alignment or settings callbacks. The constructor's default settings are then
    /// replaced by a deep copy.
    /// </summary>
    public CurveSettingsViewModel2 Clone()
    {
        CurveSettingsViewModel2 result = new CurveSettingsViewModel2(this.document)
                                 {
                                     IsEnabled_ = this.IsEnabled ,
                                     ShowAssociatedCurvePanel_ = this.ShowAssociatedCurvePanel ,
                                     IsCurveSettingsOpened_ = this.IsCurveSettingsOpened ,
                                     currentCurveSettings = this.CurrentCurveSettings.Clone() ,
                                     CurrentCurveType_ = this.CurrentCurveType ,
                                     AssociatedCurveTypes =
                                         new ObservableCollection<AssociatedCurveTypeItem>
                                             (from curv in this.AssociatedCurveTypes
                                              select curv.Clone()) ,
                                     SelectedCurveType_ = this.SelectedCurveType ,
                                     arcRadius = this.ArcRadius ,
                                     isEnabledRadius = this.IsEnabledRadius
                                 };

        return result;
    }


    /// <summary>
    /// The settings are assigned through the property, so SelectedCurveType and the radius start
    /// out matching the default CurveSettings.
    /// </summary>
    public CurveSettingsViewModel2( Autodesk.Revit.DB.Document document )
    {
        this.Document = document;
        this.CurrentCurveSettings = new CurveSettings();
    }
}
