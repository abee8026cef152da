// Stand-in for the TreeGridView library: the tree list control, a plain WPF list view of the model's rows.
using System.Windows.Controls;

namespace TreeGridView.Tree
{
    public class TreeList : ListView
    {
    }
}
