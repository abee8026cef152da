using System.Windows.Controls;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Up
{
    public partial class AddLineUpView : UserControl
    {
        /// <summary>
        /// Panel for adding a line.
        /// </summary>
        public AddLineUpView()
        {
            InitializeComponent();
        }
    }
}
