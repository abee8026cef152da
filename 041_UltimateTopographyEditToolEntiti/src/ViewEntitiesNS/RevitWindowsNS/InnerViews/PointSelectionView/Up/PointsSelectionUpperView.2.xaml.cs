/*
 * Two WPF behaviors that control when a control's edits are passed on. SliderDragEndValueBehavior
 * copies its Slider's value into its own Value dependency property only when a thumb drag
 * finishes, so anything bound to Value gets one update per drag rather than following every
 * intermediate position. TextBoxEnterKeyUpdateBehavior moves keyboard focus to the next element
 * when Enter is pressed in its TextBox, which has the same effect as tabbing out of it.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;

using Slider = System.Windows.Controls.Slider;
using TextBox = System.Windows.Controls.TextBox;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Up;

internal class SliderDragEndValueBehavior : Behavior<Slider>
{
    #region DependencyProperties

    /// <summary>
    /// Registered as float with a default of 0f; it holds the value from the last finished drag, or
    /// whatever was assigned to it from outside.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
        nameof(SliderDragEndValueBehavior.Value), typeof(float),
        typeof(SliderDragEndValueBehavior), new PropertyMetadata(0f));

    #endregion

    #region Overrides

    protected override void OnAttached()
    {
        var DragCompletedDelegate = new RoutedEventHandler(AssociatedObject_DragCompleted);

        // Thumb.DragCompletedEvent is raised by the slider's thumb and bubbles up, so it is caught
        // by adding the handler on the Slider itself.
        base.AssociatedObject.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent,
            DragCompletedDelegate);
    }

    protected override void OnDetaching()
    {
        // A new delegate over the same method and target compares equal to the one that was added,
        // so RemoveHandler still detaches it.
        var DragCompletedDelegate = new RoutedEventHandler(AssociatedObject_DragCompleted);

        base.AssociatedObject.RemoveHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent,
            DragCompletedDelegate);
    }
    #endregion

    #region Properties

    public float Value
    {
        get => (float)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    #endregion

    #region Methods

    private void AssociatedObject_DragCompleted(object sender, RoutedEventArgs e)
    {
        // The Slider reports a double; the cast narrows it to float, so a value such as 0.1 is
        // stored as the nearest float.
        Value = (float)base.AssociatedObject.Value;
    }

    #endregion //End of methods
}

public class TextBoxEnterKeyUpdateBehavior : Behavior<TextBox>
{
    protected override void OnAttached()
    {
        if (base.AssociatedObject != null)
        {
            base.OnAttached();
            base.AssociatedObject.KeyDown += AssociatedObject_KeyDown;
        }
    }

    protected override void OnDetaching()
    {
        if (base.AssociatedObject != null)
        {
            base.AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
            base.OnDetaching();
        }
    }

    private void AssociatedObject_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (sender is not TextBox textBox)
        {
            return;
        }

        if (e.Key != System.Windows.Input.Key.Enter)
        {
            return;
        }

        if (e.Key == System.Windows.Input.Key.Enter)
        {
            // Moving focus to the next element in tab order takes focus away from the TextBox,
            // just as pressing Tab would.
            textBox.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
        }
    }
}
