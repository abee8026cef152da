/*
 * A content host that stays enabled inside a disabled parent: its coercion callback returns the
 * local value instead of following the ancestor.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlignmentCreator.MVVM.Views.UserControls.Controls
{
    public class ResetIsEnabled : ContentControl
    {
        static ResetIsEnabled()
        {
            IsEnabledProperty.OverrideMetadata(typeof(ResetIsEnabled), new UIPropertyMetadata(true, (x, y) => { }, (x, y) => y));
        }
    }
}
