/*
 * View model for a schedule options dialog: the constructor copies checked field types and
 * grouping flags from ScheduleSettings into bindable properties, and each setter raises
 * PropertyChanged. The OK command records the choice and closes the window through ICommandRunner,
 * while Cancel only closes it. Afterwards BuildSettings turns the current checkboxes into a
 * ScheduleOptions, or returns null when OK was never pressed. Itemising and grouping are linked:
 * turning itemising off disables grouping by mix name and clears it.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using PlantingAreaSchedule.Common;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed partial class ScheduleOptionsViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Set only by OnOkClick; BuildSettings uses it to tell a confirmed dialog from one cancelled
    /// or closed.
    /// </summary>
    private bool WasSelected = false;


    private bool m_isPlantMix;
    private bool m_isThumbnail;
    private bool m_isTotalPlantCount;
    private bool m_isPlantCount;
    private bool m_isDensity;
    private bool m_isSpacing;
    private bool m_itemiseEveryInstance;
    private bool m_isGroupByMixName;
    private bool m_isGroupByMixTypeEnabled;
    private Visibility m_multiCategoryPartVisibility;
    public event PropertyChangedEventHandler PropertyChanged;

    public ScheduleOptionsViewModel(ScheduleSettings settings)
    {
        MultiCategoryPartVisibility = GetMultiCategoryPartVisibility();
        IsPlantMix = settings.CheckedTypes.Contains(EnvScheduleFieldType.PlantMix);
        IsThumbnail = settings.CheckedTypes.Contains(EnvScheduleFieldType.FamilyThumbnail);
        IsTotalPlantCount = settings.CheckedTypes.Contains(EnvScheduleFieldType.TotalPlantingCount);
        IsDensity = settings.CheckedTypes.Contains(EnvScheduleFieldType.Density);
        IsSpacing = settings.CheckedTypes.Contains(EnvScheduleFieldType.Spacing);
        IsPlantCount = settings.CheckedTypes.Contains(EnvScheduleFieldType.PlantingCount);
        // Runs before IsGroupByMixName: its setter may cascade a false into IsGroupByMixName, and
        // the next assignment then overwrites that with the saved value.
        IsItemiseEveryInstance = settings.ItemiseEveryInstance;
        IsGroupByMixName = settings.IsGroupByMixName;
        // Reset after the property setup so each new view model starts unconfirmed.
        WasSelected = false;
    }

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public GenericRelayCommand<ICommandRunner> CancelCommand
    {
        // Each read builds a new command wrapping the handler.
        get { return new GenericRelayCommand<ICommandRunner>(OnCancelClick); }
    }

    public GenericRelayCommand<ICommandRunner> OkCommand
    {
        get { return new GenericRelayCommand<ICommandRunner>(OnOkClick); }
    }


    private void OnOkClick(ICommandRunner obj)
    {
        // Set before closing so that BuildSettings, called once the window has gone, returns
        // options; the flag is set even when no runner is passed.
        WasSelected = true;
        if (obj != null)
        {
            obj.Close();
        }
    }

    private void OnCancelClick(ICommandRunner obj)
    {
        if (obj != null)
        {
            obj.Close();
        }
    }

    public bool IsPlantMix
    {
        get { return m_isPlantMix; }
        set
        {
            m_isPlantMix = value;
            RaisePropertyChanged(nameof(IsPlantMix));
        }
    }

    public bool IsThumbnail
    {
        get { return m_isThumbnail; }
        set
        {
            m_isThumbnail = value;
            RaisePropertyChanged(nameof(IsThumbnail));
        }
    }

    public bool IsTotalPlantCount
    {
        get { return m_isTotalPlantCount; }
        set
        {
            m_isTotalPlantCount = value;
            RaisePropertyChanged(nameof(IsTotalPlantCount));
        }
    }

    public bool IsPlantCount
    {
        get { return m_isPlantCount; }
        set
        {
            m_isPlantCount = value;
            RaisePropertyChanged(nameof(IsPlantCount));
        }
    }

    public bool IsDensity
    {
        get { return m_isDensity; }
        set
        {
            m_isDensity = value;
            RaisePropertyChanged(nameof(IsDensity));
        }
    }

    public bool IsSpacing
    {
        get { return m_isSpacing; }
        set
        {
            m_isSpacing = value;
            RaisePropertyChanged(nameof(IsSpacing));
        }
    }

    public bool IsItemiseEveryInstance
    {
        get { return m_itemiseEveryInstance; }
        set
        {
            m_itemiseEveryInstance = value;
            // Itemising every instance is what enables grouping by mix name; a false here also
            // clears IsGroupByMixName through that property's setter.
            IsGroupByMixTypeEnabled = value;
            RaisePropertyChanged(nameof(IsItemiseEveryInstance));
        }
    }

    public bool IsGroupByMixName
    {
        get { return m_isGroupByMixName; }
        set
        {
            m_isGroupByMixName = value;
            RaisePropertyChanged(nameof(IsGroupByMixName));
        }
    }

    public bool IsGroupByMixTypeEnabled
    {
        get => m_isGroupByMixTypeEnabled;
        set
        {
            m_isGroupByMixTypeEnabled = value;
            // Disabling clears IsGroupByMixName, which raises its own change notification before
            // this property's.
            if (value == false)
            {
                IsGroupByMixName = false;
            }

            RaisePropertyChanged(nameof(IsGroupByMixTypeEnabled));
        }
    }
    
    public ScheduleOptions BuildSettings()
    {
        if (WasSelected == false)
        {
            return null;
        }


        // Starts from the default field types and appends each checked type in a fixed order; with
        // only IsPlantMix and IsDensity on, the list is the defaults followed by PlantMix and then
        // Density.
        var options = ScheduleSettings.GetDefaultFieldTypes();

        if (IsPlantMix)
        {
            options.Add(EnvScheduleFieldType.PlantMix);
        }

        if (IsThumbnail)
        {
            options.Add(EnvScheduleFieldType.FamilyThumbnail);
        }

        if (IsTotalPlantCount)
        {
            options.Add(EnvScheduleFieldType.TotalPlantingCount);
        }

        if (IsDensity)
        {
            options.Add(EnvScheduleFieldType.Density);
        }

        if (IsSpacing)
        {
            options.Add(EnvScheduleFieldType.Spacing);
        }

        if (IsPlantCount)
        {
            options.Add(EnvScheduleFieldType.PlantingCount);
        }

        return new ScheduleOptions(options, IsItemiseEveryInstance, IsGroupByMixName);
    }

    public Visibility MultiCategoryPartVisibility
    {
        get => m_multiCategoryPartVisibility;
        set
        {
            m_multiCategoryPartVisibility = value;
            RaisePropertyChanged(nameof(MultiCategoryPartVisibility));
        }
    }
}
