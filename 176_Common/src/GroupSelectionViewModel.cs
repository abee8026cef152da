/*
 * Presents placement groups for the user to choose from. The constructor refreshes each group's
 * types against the document and then wraps the list in an observable collection. The Cancel and
 * Apply commands receive an ICloseable argument.
 */
using DisperseElementsNew.Common.Entities.Data.Mix.SerializationClasses;
using DisperseElementsNew.MVVM;
using DisperseElementsNew.MVVM.VM;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autodesk.Revit.DB;

sealed partial class GroupSelectionViewModel : INotifyPropertyChanged
{
    #region Private fields

    private ObservableCollection<PlacementSettingsData> _plangingGroups = new ObservableCollection<PlacementSettingsData>();

    private RelayCommand<ICloseable> _cancelCommand;

    private RelayCommand<ICloseable> _applyCommand;


    public bool IsBusy = false;

    #endregion

    public event PropertyChangedEventHandler PropertyChanged;


    public GroupSelectionViewModel(Document doc, List<PlacementSettingsData> groups)
    {
        // Neither groups nor any group's Types may be null, but null entries inside Types are
        // skipped.
        foreach (var gr in groups)
        {
            foreach (var jsonType in gr.Types)
            {
                if (jsonType == null) continue;

                jsonType.Update(doc);
            }
        }

        // The collection copies the list items, so later changes to the passed list are not
        // reflected.
        PlangingGroups = new ObservableCollection<PlacementSettingsData>(groups);

        CancelCommand = new RelayCommand<ICloseable>(Cancel);
        ApplyCommand = new RelayCommand<ICloseable>(Apply);
    }


    #region Public properties

    /// <summary>
    /// Used groups
    /// </summary>
    public ObservableCollection<PlacementSettingsData> PlangingGroups
    {
        get => _plangingGroups;
        // Replacing the collection raises no PropertyChanged, so bindings keep the old instance.
        set => _plangingGroups = value;
    }


    public RelayCommand<ICloseable> CancelCommand
    {
        get => _cancelCommand;
        set => _cancelCommand = value;
    }

    public RelayCommand<ICloseable> ApplyCommand
    {
        get => _applyCommand;
        set => _applyCommand = value;
    }

    private PlacementSettingsData _selectedGroup = null;
    public PlacementSettingsData SelectedGroup
    {
        get => _selectedGroup;
        set
        {
            // Notifies only when the new value differs, so reselecting the same group stays
            // silent.
            if (_selectedGroup != value)
            {
                _selectedGroup = value;
                OnPropertyChanged();
            }
        }
    }

    #endregion
}
