// Stand-in for the TreeGridView library: the tree list control, a plain WPF list view that shows its tree model's
// rows, each row with its children under it (all expanded; no expander, no indentation).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TreeGridView.Tree
{
    public class TreeList : ListView
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(ITreeModel), typeof(TreeList), new PropertyMetadata(null, (d, e) => ((TreeList)d).ShowModel()));

        public ITreeModel Model
        {
            get => (ITreeModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        private void ShowModel()
        {
            var rows = new List<object>();
            if (Model != null)
                AddRows(null, rows);
            ItemsSource = rows;
        }

        private void AddRows(object parent, List<object> rows)
        {
            foreach (var row in Model.GetChildren(parent))
            {
                rows.Add(row);
                if (Model.HasChildren(row))
                    AddRows(row, rows);
            }
        }
    }
}
