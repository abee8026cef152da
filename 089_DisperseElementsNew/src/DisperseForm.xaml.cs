/*
 * A view model whose SelectAssemblyCommand runs SelectAssembly, which sets the public
 * AssemblySelected flag and then sends an Escape key through WindowInterop.SendEscapeKey.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

internal sealed class AssemblySelectionViewModel : INotifyPropertyChanged {
    public event PropertyChangedEventHandler PropertyChanged;

    private Autodesk.Revit.DB.Document _document;
    private ScatterViewModel _view;

    public AssemblySelectionViewModel( Autodesk.Revit.DB.Document doc, ScatterViewModel view ) {
        _document = doc;
        _view = view;

        this.SelectAssemblyCommand = new DisperseElementsNew.MVVM.RelayCommand( SelectAssembly, null );
    }

    protected void OnPropertyChanged( string prop ) {
        this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( prop ) );
    }

    /// <summary>
    /// Starts false, becomes true once SelectAssembly runs, and is never reset here.
    /// </summary>
    public bool AssemblySelected = false;

    public DisperseElementsNew.MVVM.RelayCommand SelectAssemblyCommand { get; set; }
    public void SelectAssembly( object parameterCommand ) {
        AssemblySelected = true;

        WindowInterop.SendEscapeKey( true );
    }
}
