using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.Icons
{
    /// <summary>
    /// Represents the Edit Alignment icon, which consists of multiple path objects. User control can be used as an user 
    /// control and as a window icon.
    /// </summary>
    public partial class EditAlignmentIcon : UserControl
    {
        /// <summary>
        /// Creates the instance for <see cref="EditAlignmentIcon"/>
        /// </summary>
        public EditAlignmentIcon()
        {
            InitializeComponent();
        }
    }
}
