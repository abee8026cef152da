using System.Windows;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class ConfirmExitCommand : IEnableState
{
    public bool IsEnabled()
    {
        string caption = ResourceStrings.bct(81270057);

        // Any answer other than Yes leaves the command disabled, with no second message shown.
        if (MessageBox.Show(ResourceStrings.bct(81270416), caption, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
        {
            return false;
        }

        MessageBox.Show(ResourceStrings.bct(81270485), caption);
        return true;
    }
}
