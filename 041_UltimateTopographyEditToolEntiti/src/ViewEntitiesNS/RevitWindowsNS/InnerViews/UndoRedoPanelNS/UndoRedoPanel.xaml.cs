using System.Windows;
using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.UndoRedoPanelNS
{
    /// &lt;summary&gt;
    /// Логика взаимодействия для UndoRedoPanel.xaml
    /// &lt;/summary&gt;
    public partial class UndoRedoPanel : UserControl
    {
        ///&lt;summary&gt;
        /// Logic for UndoRedoPanel.xaml
        ///&lt;/summary&gt;
        public UndoRedoPanel()
        {
            // This call is required by the designer.
            InitializeComponent();
            // Every panel shares the one view model, so all instances show the same enabled
            // states; a panel built after ResetInstance gets a fresh one.
            DataContext = UndoRedoViewModel.Instance;
        }
    }
}
