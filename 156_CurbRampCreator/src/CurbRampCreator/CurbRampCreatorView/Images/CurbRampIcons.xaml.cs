using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CurbRampCreator.CurbRampCreatorView.Images
{
    /// <summary>
    /// Interaction logic for RedoImage.xaml
    /// </summary>
    public partial class RedoImage : UserControl
    {
        public RedoImage()
        {
            this.InitializeComponent();
        }
    }
}

namespace CurbRampCreator.CurbRampCreatorView.Images
{
    /// <summary>
    /// Interaction logic for UndoImage.xaml
    /// </summary>
    public partial class UndoImage : UserControl
    {
        public UndoImage()
        {
            this.InitializeComponent();
        }
    }
}

namespace CurbRampCreator.CurbRampCreatorView.Images
{
    /// <summary>
    /// Interaction logic for grRedoImage.xaml
    /// </summary>
    public partial class grRedoImage : UserControl
    {
        public grRedoImage()
        {
            this.InitializeComponent();
        }
    }
}

namespace CurbRampCreator.CurbRampCreatorView.Images
{
    /// <summary>
    /// Interaction logic for grUndoImage.xaml
    /// </summary>
    public partial class grUndoImage : UserControl
    {
        public grUndoImage()
        {
            this.InitializeComponent();
        }
    }
}
