// Stand-in for WPF's PresentationFramework under Mono: a grid of rows and columns (the import list's table).
namespace System.Windows.Controls
{
    public class DataGrid : Control
    {
    }
}
