using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.Icons.XAML
{
    /// <summary>
    /// Represents the add control point icon, which consists of multiple path objects. 
    /// User control can be used as an user control and as a window icon.
    /// </summary>
    public partial class AddControlPoint : UserControl
    {
        /// <summary>
        /// Creates the instance for <see cref="AddControlPoint"/>
        /// </summary>
        public AddControlPoint()
        {
            InitializeComponent();
        }
    }
}
