/*
 * Code-behind for the upper point-selection panel, plus a reusable TextBox behavior. Both end text
 * entry on Return by moving keyboard focus away from the box: the handler sends focus to
 * focusLabel, and the behavior sends it to the next element.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using System.Windows.Markup;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Up
{
    /// <summary>
    /// Логика взаимодействия для PointsSelectionUpperView.xaml
    /// </summary>
    public partial class PointsSelectionUpperView
    {
        public PointsSelectionUpperView()
        {
            new DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
            InitializeComponent();
        }

        /// <summary>
        /// Any other key passes through untouched. If a Text binding uses the default LostFocus
        /// trigger, leaving the box is what commits the typed value.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;
            focusLabel.Focus();
        }
    }

    public class TextBoxEnterKeyUpdateBehavior : Behavior<System.Windows.Controls.TextBox>
    {
        protected override void OnAttached()
        {
            // Both subscribing and removing are skipped when no TextBox is attached, so KeyDown
            // attach and detach stay paired.
            if (base.AssociatedObject != null)
            {
                base.OnAttached();
                this.AssociatedObject.KeyDown += this.AssociatedObject_KeyDown;
            }
        }
        protected override void OnDetaching()
        {
            if (base.AssociatedObject != null)
            {
                this.AssociatedObject.KeyDown -= this.AssociatedObject_KeyDown;
                base.OnDetaching();
            }
        }

        private void AssociatedObject_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var temp = sender as System.Windows.Controls.TextBox;

            if (temp == null)
                return;

            if (e.Key != Key.Return)
                return;

            if (e.Key == Key.Return)
            {
                // A TraversalRequest with Next follows the tab order, so which element gets focus
                // depends on the XAML layout.
                temp.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }

        }
    }
}
