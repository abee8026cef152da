/*
 * A XAML behavior for a WPF Slider. It exposes a float Value dependency property that can be
 * bound. It also listens for the end of a thumb drag on the slider, so it can react once the user
 * releases the slider rather than on every intermediate change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class SliderValueBehavior : Behavior<Slider>
{
    /// <summary>
    /// Registered with a default of 0f; the Value getter casts the stored object back to float.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(ConstantDecoder.Decode(609419575), typeof(float), typeof(SliderValueBehavior), new PropertyMetadata(0f));

    public SliderValueBehavior() : base()
    {
    }

    public float Value
    {
        get
        {
            return (float)GetValue(ValueProperty);
        }
        set
        {
            SetValue(ValueProperty, value);
        }
    }

    protected override void OnAttached()
    {
        RoutedEventHandler mouseLeftButtonUpHandler = new RoutedEventHandler(OnDragCompleted);
        // The routed DragCompletedEvent bubbles up from the slider's inner Thumb, so a handler on
        // the slider itself catches every completed drag.
        AssociatedObject.AddHandler(Thumb.DragCompletedEvent, mouseLeftButtonUpHandler);
    }

    protected override void OnDetaching()
    {
        RoutedEventHandler mouseLeftButtonUpHandler = new RoutedEventHandler(OnDragCompleted);
        // Delegates compare equal by target and method, so this new delegate over OnDragCompleted
        // removes the one added in OnAttached.
        AssociatedObject.RemoveHandler(Thumb.DragCompletedEvent, mouseLeftButtonUpHandler);
    }
}
