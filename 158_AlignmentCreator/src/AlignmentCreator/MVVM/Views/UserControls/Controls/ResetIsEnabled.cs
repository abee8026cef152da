/*
 * Content host whose IsEnabled is forced to true, so the controls placed inside it stay enabled
 * even when an ancestor is disabled.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.UserControls.Controls
{
    public class ResetIsEnabled : ContentControl
    {
        static ResetIsEnabled()
        {
            // The coerce callback ignores the inherited base value and always yields true, which
            // cuts off the enabled state passed down from ancestors.
            IsEnabledProperty.OverrideMetadata(
                typeof(ResetIsEnabled),
                new UIPropertyMetadata(true,
                    (sender, e) => { },
                    (d, baseValue) => true)); // <--- Always return true to block ancestors !!!
        }

        public ResetIsEnabled()
        {
        }
    }
}
