// Stand-in for the host (UIFramework): the options bar ("dialog bar") row of the host window's main grid.
namespace UIFramework
{
    public class DialogBarControl : System.Windows.Controls.UserControl
    {
    }
}
