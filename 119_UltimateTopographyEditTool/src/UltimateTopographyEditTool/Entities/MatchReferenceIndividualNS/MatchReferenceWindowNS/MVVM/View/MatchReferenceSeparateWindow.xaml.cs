/*
 * Code-behind for a borderless-style window. A left-button press drags the window. When the
 * pointer leaves while keyboard focus is inside, focus moves to the next element. Clearing state
 * through IStateClearer closes the window.
 */
using UltimateTopographyEditTool.GlobalNS;
namespace UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceWindowNS.MVVM.View
{
    using Common;
    using Microsoft.Xaml.Behaviors;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Markup;
    using UltimateTopographyEditTool.Common.EnumsNS;
    using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.ConvertersNS;

    /// <summary>
    /// Interaction logic for MatchReferenceSeparateWindow.xaml
    /// </summary>
    public partial class MatchReferenceSeparateWindow : Window, IStateClearer, IComponentConnector
    {
        public MatchReferenceSeparateWindow()
        {
            new DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            InitializeComponent();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be held down, so other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            var window = sender as Window;
            if (window == null) return;
            // Nothing happens unless keyboard focus is within the window. Focus then moves to the
            // next element in tab order.
            if (!window.IsKeyboardFocusWithin) return;
            window?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        /// <summary>
        /// This is an explicit interface member, so it can be reached only through an IStateClearer
        /// reference.
        /// </summary>
        void IStateClearer.ClearState()
        {
            Close();
        }
    }
}
