/*
 * Code-behind and two behaviors for the point-selection upper panel. When a Space key-up reaches
 * UIElement_OnKeyUp, focus moves to LabelControl. The slider behavior publishes its value only
 * when a thumb drag ends. The text box behavior moves focus to the next element when Space is
 * pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Up;

/// <summary>
/// Interaction logic for PointsSelectionUpperView.xaml
/// </summary>
public partial class PointsSelectionUpperView : UserControl
{
    public PointsSelectionUpperView()
    {
        new DefaultTriggerAttribute(typeof(Trigger), typeof(Microsoft.Xaml.Behaviors.TriggerBase), null);
        InitializeComponent();
    }

    private void UIElement_OnKeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Space) return;
        LabelControl.Focus();
    }
}

/// <summary>
/// Value follows the slider only when a drag completes, so bound consumers see one update per drag.
/// A track click or a keyboard change that involves no thumb drag leaves Value unchanged.
/// </summary>
internal class SliderDragEndValueBehavior : Behavior<Slider>
{
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value", typeof(float), typeof(SliderDragEndValueBehavior),
            new PropertyMetadata(0f));

    public float Value
    {
        get => (float)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    protected override void OnAttached()
    {
        RoutedEventHandler handler = AssociatedObject_DragCompleted;
        // DragCompleted is raised by the Thumb inside the slider's template and bubbles up, so it
        // is caught on the slider with AddHandler.
        AssociatedObject.AddHandler(Thumb.DragCompletedEvent, handler);
    }

    private void AssociatedObject_DragCompleted(object sender, RoutedEventArgs e)
    {
        // Slider.Value is a double, so it is narrowed to float to match the registered property
        // type.
        Value = (float)AssociatedObject.Value;
    }

    protected override void OnDetaching()
    {
        RoutedEventHandler handler = AssociatedObject_DragCompleted;
        AssociatedObject.RemoveHandler(Thumb.DragCompletedEvent, handler);
    }
}

public class TextBoxEnterKeyUpdateBehavior : Behavior<TextBox>
{
    protected override void OnAttached()
    {
        if (AssociatedObject != null)
        {
            base.OnAttached();
            AssociatedObject.KeyDown += AssociatedObject_KeyDown;
        }
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
            base.OnDetaching();
        }
    }

    private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
    {
        if (!(sender is TextBox textBox)) return;
        if (e.Key != Key.Space) return;
        if (e.Key == Key.Space)
        {
            textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            return;
        }
    }
}
