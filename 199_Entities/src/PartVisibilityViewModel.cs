/*
 * Backs a dialog of schedule column and grouping options: the constructor copies a StateSnapshot's
 * checked TargetOptions and grouping flags into bindable bool properties whose setters raise
 * PropertyChanged. OK and Cancel commands hand the bound ICommandRunner to OnOk or OnCancel.
 * Itemising every instance switches mix-name grouping on or off, and switching it off clears that
 * grouping.
 */
using System.ComponentModel;
using System.Windows;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed partial class PartVisibilityViewModel : INotifyPropertyChanged
{
    private bool _HasChanges;
    private bool _IsPlantMix;
    private bool _IsThumbnail;
    private bool _IsTotalPlantCount;
    private bool _IsPlantCount;
    private bool _IsDensity;
    private bool _IsSpacing;
    private bool _IsItemiseEveryInstance;
    private bool _IsGroupByMixName;
    private bool _IsGroupByMixTypeEnabled;
    private Visibility _MultiCategoryPartVisibility;

    public PartVisibilityViewModel(StateSnapshot optionsFrom)
    {
        MultiCategoryPartVisibility = GetCategoryFilterVisualState();

        IsPlantMix = optionsFrom.CheckedTypes.Contains(TargetOption.PlantMix);
        IsThumbnail = optionsFrom.CheckedTypes.Contains(TargetOption.Thumbnail);
        IsTotalPlantCount = optionsFrom.CheckedTypes.Contains(TargetOption.TotalPlantCount);
        IsDensity = optionsFrom.CheckedTypes.Contains(TargetOption.Density);
        IsSpacing = optionsFrom.CheckedTypes.Contains(TargetOption.Spacing);
        IsPlantCount = optionsFrom.CheckedTypes.Contains(TargetOption.PlantCount);
        // Order matters: this setter also sets IsGroupByMixTypeEnabled, which clears
        // IsGroupByMixName when false, so the mix-name flag is read from the snapshot afterwards.
        // Example: ItemiseEveryInstance false and IsGroupByMixName true end with the option
        // disabled but the flag still true.
        IsItemiseEveryInstance = optionsFrom.ItemiseEveryInstance;
        IsGroupByMixName = optionsFrom.IsGroupByMixName;
        // Written to the field rather than through a property, after all setters have run, so
        // loading the snapshot ends unchanged and raises no notification for it.
        _HasChanges = false;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Each read builds a new command around OnCancel; with no predicate it can always execute.
    /// </summary>
    public GenericRelayCommand<ICommandRunner> CancelCommand
    {
        get
        {
            return new GenericRelayCommand<ICommandRunner>(OnCancel);

        }
    }

    public GenericRelayCommand<ICommandRunner> OkCommand
    {
        get
        {
            return new GenericRelayCommand<ICommandRunner>(OnOk);

        }
    }

    public bool IsPlantMix
    {
        get => _IsPlantMix;
        set
        {
            _IsPlantMix = value;
            OnPropertyChanged();
        }
    }

    public bool IsThumbnail
    {
        get => _IsThumbnail;
        set
        {
            _IsThumbnail = value;
            OnPropertyChanged();
        }
    }

    public bool IsTotalPlantCount
    {
        get => _IsTotalPlantCount;
        set
        {
            _IsTotalPlantCount = value;
            OnPropertyChanged();
        }
    }

    public bool IsPlantCount
    {
        get => _IsPlantCount;
        set
        {
            _IsPlantCount = value;
            OnPropertyChanged();
        }
    }

    public bool IsDensity
    {
        get => _IsDensity;
        set
        {
            _IsDensity = value;
            OnPropertyChanged();
        }
    }

    public bool IsSpacing
    {
        get => _IsSpacing;
        set
        {
            _IsSpacing = value;
            OnPropertyChanged();
        }
    }


    public bool IsItemiseEveryInstance
    {
        get => _IsItemiseEveryInstance;
        set
        {
            _IsItemiseEveryInstance = value;
            // Itemising also enables or disables grouping by mix name, whose change is raised
            // before this property's own.
            IsGroupByMixTypeEnabled = value;
            OnPropertyChanged();
        }
    }

    public bool IsGroupByMixName
    {
        get => _IsGroupByMixName;
        set
        {
            _IsGroupByMixName = value;
            OnPropertyChanged();
        }
    }

    public bool IsGroupByMixTypeEnabled
    {
        get => _IsGroupByMixTypeEnabled;
        set
        {
            _IsGroupByMixTypeEnabled = value;
            // Turning the option off clears mix-name grouping through its setter, so bound check
            // boxes see both changes.
            if (!value)
                IsGroupByMixName = false;
            OnPropertyChanged();
        }
    }

    public Visibility MultiCategoryPartVisibility
    {
        get => _MultiCategoryPartVisibility;
        set
        {
            _MultiCategoryPartVisibility = value;
            OnPropertyChanged();
        }
    }
}
