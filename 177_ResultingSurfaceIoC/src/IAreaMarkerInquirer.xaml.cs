/*
 * Backs a WPF dialog in which the user picks a level and a type, starting from the ids in a
 * SelectionResult. The choices are wrapped in ListCollectionView objects. Every property setter
 * raises PropertyChanged so that bound controls refresh. The OK and Cancel commands both call
 * Start on the IStartable passed as the command parameter, but only OK marks the result as real.
 * Until then GetResult returns SelectionResult.Failure.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.RevitWindowNS.MVVM.ViewModel;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

#region ViewModel
internal sealed partial class LevelTypeViewModel : INotifyPropertyChanged
{
    private ListCollectionView _levels;
    private ListCollectionView _types;

    private NamedElementRef _selectedType;
    private NamedElementRef _selectedLevel;
    private Document _document;
    /// <summary>
    /// Set only by Ok; it decides whether GetResult returns the selection or a failure.
    /// </summary>
    private bool _isReal;

    public LevelTypeViewModel(Document document, SelectionResult selectionResult)
    {
        // The order matters. GetLevels queries _document, GetSelectedLevel searches Levels, and
        // FindSelectedType searches Types, so each must be filled before the step that follows it.
        SetDocument(document);
        Levels = GetLevels();
        SelectedLevel = GetSelectedLevel(selectionResult);
        Types = GetTypes();
        SelectedType = FindSelectedType(selectionResult);
    }

    private void SetDocument(Document document)
    {
        _document = document;
        _isReal = false;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Raised on every set, even when the new value equals the old one.
    /// </summary>
    protected void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public ListCollectionView Levels
    {
        get => _levels;
        set
        {
            _levels = value;
            OnPropertyChanged(nameof(Levels));
        }
    }

    public ListCollectionView Types
    {
        get => _types;
        set
        {
            _types = value;
            OnPropertyChanged(nameof(Types));
        }
    }

    public NamedElementRef SelectedLevel
    {
        get => _selectedLevel;
        set
        {
            _selectedLevel = value;
            OnPropertyChanged(nameof(SelectedLevel));
        }
    }

    public NamedElementRef SelectedType
    {
        get => _selectedType;
        set
        {
            _selectedType = value;
            OnPropertyChanged(nameof(SelectedType));
        }
    }

    private NamedElementRef FindSelectedType(SelectionResult selectionResult)
    {
        // Picks the item whose id equals selectionResult.TypeId. With no match it falls back to
        // the first item, and to null when Types is empty.
        return Types.Cast<NamedElementRef>()
            .FirstOrDefault(item => item.GetElementId().Equals(selectionResult.TypeId)) ?? Types.Cast<NamedElementRef>().FirstOrDefault();
    }

    private ListCollectionView GetLevels()
    {
        return new ListCollectionView(GetLevelItems().ToList());
    }

    private ListCollectionView GetTypes()
    {
        return new ListCollectionView(GetTextNoteTypeList().ToList());
    }

    private IList<NamedElementRef> GetTextNoteTypeList()
    {
        return new List<NamedElementRef>();
    }

    private NamedElementRef GetSelectedLevel(SelectionResult selectionResult)
    {
        // Picks the level whose id equals SelectedLevelId. With no match the first level is used,
        // and null when the document has no levels.
        return Levels.Cast<NamedElementRef>()
            .FirstOrDefault(item => item.GetElementId().Equals(selectionResult.SelectedLevelId)) ?? Levels.Cast<NamedElementRef>().FirstOrDefault();
    }

    private IList<NamedElementRef> GetLevelItems()
    {
        // Collects every Level element in the document, in collector order, and wraps each one as
        // a NamedElementRef.
        return new FilteredElementCollector(_document).OfClass(typeof(Level))
            .Select(e => new NamedElementRef(e)).ToList();
    }

    public RelayCommand OpenHelpCommand
    {
        // A new command object is built on every read of this property.
        get { return new RelayCommand(OpenHelp, null); }
    }
    
    private void OpenHelp(object _)
    {
        // UseShellExecute lets the operating system open the address with its default handler
        // instead of trying to start it as an executable.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo {FileName = "https://intelligence.build", UseShellExecute = true});
    }

    public RelayCommand<IStartable> CancelCommand
    {
        get { return new RelayCommand<IStartable>(Cancel); }
    }

    private void Cancel(IStartable _)
    {
        // Cancel leaves _isReal false, so GetResult still reports failure.
        _?.Start();
    }
    
    public RelayCommand<IStartable> OkCommand
    {
        get { return new RelayCommand<IStartable>(Ok); }
    }
    
    private void Ok(IStartable _)
    {
        _isReal = true;
        // _isReal is set before Start, so anything triggered by Start that calls GetResult already
        // sees an accepted result.
        _?.Start();
    }

    public SelectionResult GetResult()
    {
        if (!_isReal)
        {
            return SelectionResult.Failure();
        }

        return new SelectionResult(SelectedType.GetElementId(),
            SelectedLevel.GetElementId(), true);
    }
}
#endregion
