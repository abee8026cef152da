/*
 * Copies a WPF slider's value into a bindable float Value only when a thumb drag finishes, so
 * bindings see one update per drag instead of one per movement. Changes made without dragging the
 * thumb, such as keyboard input or track clicks, are not copied.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls.Primitives;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SliderValueBehavior : Behavior<Slider>
{
    public SliderValueBehavior()
    {
    }

    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
      "Value",
      typeof(float),
      typeof(SliderValueBehavior),
      new PropertyMetadata(0.0f));

    public float Value
    {
        get => (float)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    protected override void OnAttached()
    {
        RoutedEventHandler handler = uiMovementHandling;
        AssociatedObject.AddHandler(Thumb.DragCompletedEvent, handler);
    }

    private void uiMovementHandling(object sender, RoutedEventArgs e)
    {
        // The slider's double value is narrowed to float here.
        Value = (float)AssociatedObject.Value;
    }

    protected override void OnDetaching()
    {
        RoutedEventHandler handler = uiMovementHandling;
        AssociatedObject.RemoveHandler(Thumb.DragCompletedEvent, handler);
    }
}
