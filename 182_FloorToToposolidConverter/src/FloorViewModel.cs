/*
 * Backs a dialog in which the user picks a level option and a type option, seeded from an incoming
 * ConversionContext and turned back into one on confirmation. The constructor reads the document
 * and builds two grouped list views, each from document elements plus one extra AsFloor entry. It
 * then preselects the entries whose ids match the context. Ok marks the dialog confirmed and
 * closes it, while Cancel only closes it. GetResult then returns either the selections or
 * ConversionContext.CreateDefault().
 */
using System.Collections.Generic ;
using System.ComponentModel ;
using System.Diagnostics ;
using System.Linq ;
using System.Windows.Data ;
using Autodesk.Revit.DB ;
using FloorToToposolidConverter.Entities.DialogWindowNS.MVVM.ViewModel ;

internal sealed class FloorViewModel : INotifyPropertyChanged
{
  private ListCollectionView _levels ;
  private ListCollectionView _types ;
  private ConversionOption   _selectedLevel ;
  private GroupItem          _selectedType ;
  private Document           _document ;
  private bool               _isConfirmed ;

  public FloorViewModel( ConversionContext context )
  {
    // Initialize must run first because both collectors query _document. Each Find call needs its
    // list view to be assigned already, so each list is created before its selection.
    Initialize( context ) ;
    Levels        = CreateLevels() ;
    SelectedLevel = FindLevel( context ) ;
    Types         = CreateTypes() ;
    SelectedType  = FindType( context ) ;
  }

  public event PropertyChangedEventHandler PropertyChanged ;

  protected void OnPropertyChanged( string propertyName )
  {
    PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) ) ;
  }

  public ListCollectionView Levels
  {
    get => _levels ;
    set
    {
      _levels = value ;
      // Each setter stores the value before raising PropertyChanged, so bound controls read the
      // new value. The property name passed comes from the resource lookup.
      OnPropertyChanged( StringResources.Get( 1176461324 ) ) ;
    }
  }

  public ListCollectionView Types
  {
    get => _types ;
    set
    {
      _types = value ;
      OnPropertyChanged( StringResources.Get( 1176461313 ) ) ;
    }
  }

  public ConversionOption SelectedLevel
  {
    get => _selectedLevel ;
    set
    {
      _selectedLevel = value ;
      OnPropertyChanged( StringResources.Get( 1176461333 ) ) ;
    }
  }

  public GroupItem SelectedType
  {
    get => _selectedType ;
    set
    {
      _selectedType = value ;
      OnPropertyChanged( StringResources.Get( 1176461409 ) ) ;
    }
  }

  private GroupItem FindType( ConversionContext context )
  {
    // Falls back to the first item when no type id matches. The list always holds at least the
    // AsFloor entry, so the fallback is never null. For example, with no toposolid types in the
    // document, the fallback selects the AsFloor entry.
    return Types.Cast<GroupItem>().FirstOrDefault( t => t.GetElementId() == context.GetTypeId() ) ??
           Types.Cast<GroupItem>().FirstOrDefault() ;
  }

  private ListCollectionView CreateTypes()
  {
    IList<GroupItem> toposolidTypes = GetToposolidTypes() ;
    IList<GroupItem> extraTypes     = GetExtraTypes() ;
    // Toposolid types come first and the extra AsFloor entry comes last in the source list.
    var view = new ListCollectionView( toposolidTypes.Concat( extraTypes ).ToList() ) ;

    var groups = view.GroupDescriptions ;
    // When no group description collection is available, the view is returned ungrouped instead of
    // failing on Add.
    if ( groups == null ) return view ;

    groups.Add( new PropertyGroupDescription( StringResources.Get( 1176461388 ) ) ) ;
    return view ;
  }

  private IList<GroupItem> GetExtraTypes()
  {
    return new List<GroupItem> { new GroupItem( ElementGroupKind.AsFloor ) } ;
  }

  private IList<GroupItem> GetToposolidTypes()
  {
    return new FilteredElementCollector( _document ).OfClass( typeof( ToposolidType ) )
                                                    .Select( e => new GroupItem( e ) )
                                                    .ToList() ;
  }

  private ConversionOption FindLevel( ConversionContext context )
  {
    // Uses the same fallback as FindType: an unmatched level id selects the first entry, which is
    // a document level whenever one exists, otherwise the AsFloor option.
    return Levels.Cast<ConversionOption>().FirstOrDefault( t => t.GetElementId() == context.GetLevelId() ) ??
           Levels.Cast<ConversionOption>().FirstOrDefault() ;
  }

  private ListCollectionView CreateLevels()
  {
    IList<ConversionOption> levels       = GetLevels() ;
    IList<ConversionOption> extraOptions = GetExtraLevels() ;
    var view = new ListCollectionView( levels.Concat( extraOptions ).ToList() ) ;

    var groups = view.GroupDescriptions ;
    if ( groups == null ) return view ;

    groups.Add( new PropertyGroupDescription( StringResources.Get( 1176461395 ) ) ) ;
    return view ;
  }

  private IList<ConversionOption> GetExtraLevels()
  {
    return new List<ConversionOption> { new ConversionOption( FloorGroupKind.AsFloor ) } ;
  }

  private IList<ConversionOption> GetLevels()
  {
    return new FilteredElementCollector( _document ).OfClass( typeof( Level ) )
                                                    .Select( e => new ConversionOption( e ) )
                                                    .ToList() ;
  }

  private void Initialize( ConversionContext context )
  {
    _document    = context.GetDocument() ;
    // The dialog starts unconfirmed, so closing it any way other than Ok yields the default
    // result.
    _isConfirmed = false ;
  }

  public RelayCommand OpenHelpCommand => new RelayCommand( OpenHelp, null ) ;

  private void OpenHelp( object parameter )
  {
    // UseShellExecute lets the operating system pick the handler for the resource-named target.
    Process.Start( new ProcessStartInfo { FileName = StringResources.Get( 1176461751 ), UseShellExecute = true } ) ;
  }

  public RelayCommand<DialogParameter> CancelCommand => new RelayCommand<DialogParameter>( Cancel ) ;

  private void Cancel( DialogParameter dialog )
  {
    // A null parameter closes nothing and leaves the confirmed flag unchanged.
    if ( dialog != null ) dialog.Close() ;
  }

  public RelayCommand<DialogParameter> OkCommand => new RelayCommand<DialogParameter>( Confirm ) ;

  private void Confirm( DialogParameter dialog )
  {
    // The flag is set before closing, so the choice is recorded even when no dialog parameter is
    // supplied.
    _isConfirmed = true ;
    if ( dialog != null ) dialog.Close() ;
  }

  public ConversionContext GetResult()
  {
    // An unconfirmed dialog ignores the selections. When confirmed, both selections are non-null
    // as long as the lists are populated, because each Find method falls back to a first entry.
    if ( ! _isConfirmed ) return ConversionContext.CreateDefault() ;

    return new ConversionContext( _document,
                                  SelectedType.GetElementId(),
                                  SelectedType.GetGroupKind(),
                                  SelectedLevel.GetElementId(),
                                  SelectedLevel.GetKind(),
                                  true ) ;
  }
}
