/*
 * Keeps one pair of WPF user controls, an upper and a lower view, for each tool step. It shows the
 * pair for a step in the panel host after giving each control the data context that the property
 * binder returns for that step. ResetMode fills the table and must run before SwitchMode, since
 * the table is null until then. A slider behavior copies the slider's value into its own float
 * dependency property only when a thumb drag completes, so a binding sees the settled value rather
 * than every move.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using ToolStep = UltimateTopographyEditTool.Common.EnumsNS.MainMode; // ToolStep is 161's MainMode under another name
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddFaces.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddLine.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.AddPoints.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.PointSelectionView.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SlopePath.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.StartView.Up;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Down;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.SurfaceFromEdge.Up;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class StepViewFactory : IModeSwitcher
{
  private readonly IPanelHost panelHost;
  private readonly IPropertyBinder propertyBinder;

  /// <summary>
  /// Null until ResetMode runs; each call to ResetMode builds new control instances, so earlier
  /// views and any state they held are dropped.
  /// </summary>
  private Dictionary<ToolStep, (UserControl, UserControl)> views;
  public StepViewFactory(IPanelHost panelHost,
                         IPropertyBinder propertyBinder)
  {
    this.panelHost = panelHost;
    this.propertyBinder = propertyBinder;
  }
  /// <summary>
  /// A step missing from the table makes the indexer throw KeyNotFoundException. Data contexts are
  /// set before the controls reach the panel host, so they are bound when they appear; the first
  /// control goes to SetContent and the second to ShowContent.
  /// </summary>
  public void SwitchMode(ToolStep step)
  {
    (UserControl, UserControl) controls = views[step];
    (object, object) contexts = propertyBinder.GetCurrentViewByType(step);
    if (controls.Item1 != null)
    {
      controls.Item1.DataContext = contexts.Item1;

    }
    if (controls.Item2 != null)
    {
      controls.Item2.DataContext = contexts.Item2;

    }
    panelHost.SetContent(controls.Item1);
    panelHost.ShowContent(controls.Item2);

  }

  public void ResetMode()
  {
    views = new Dictionary<ToolStep, (UserControl, UserControl)>
          {
            {
              // The start step uses the same lower view type as PickPoints, but each entry gets
              // its own instance, so the two never share one control.
              ToolStep.Start,
              (new StartView(),
               new PointSelectionDownView())
            },
            {
              ToolStep.PickPoints,
              (new PointsSelectionUpperView(),
               new PointSelectionDownView())
            },
            {
              ToolStep.AddPoints,
              (new AddPointsUpView(),
               new AddPointsDownView())
            },
            {
              ToolStep.AddFace,
              (new AddFacesUpView(),
               new AddFacesDownView())
            },
            {
              ToolStep.SlopePath,
              (new SlopePathUpView(),
               new SlopePathDownView())
            },
            {
              ToolStep.InsertMidPoints,
              (new InsertMidPointsUpView(),
               new InsertMidPointsDownView())
            },
            {
              ToolStep.SurfaceFromEdge,
              (new SurfaceFromEdgeUpView(),
               new SurfaceFromEdgeDownView())
            },
            {
              ToolStep.AddLines,
              (new AddLineUpView(),
               new AddLineDownView())
            }
          };
  }
}

/// <summary>
/// Value changes only when a thumb drag finishes; other ways of moving the slider leave it at its
/// last value until the next drag ends.
/// </summary>
internal sealed class SliderValueSyncBehavior : Behavior<Slider>
{
  /// <summary>
  /// Identifies the <see cref="Value"/> dependency property.
  /// </summary>
  public static readonly DependencyProperty ValueProperty =
    DependencyProperty.Register("Value", typeof(float), typeof(SliderValueSyncBehavior), new PropertyMetadata(0f));
  #region Constructors
  public SliderValueSyncBehavior()
  {
  }
  #endregion Constructors

  /// <summary>
  /// Gets or sets the dependency property
  /// </summary>
  public float Value
  {
    get => (float)GetValue(ValueProperty);
    set => base.SetValue(ValueProperty, value);
  }


  protected override void OnAttached()
  {
    RoutedEventHandler handler = OnDragCompleted;
    // Thumb.DragCompletedEvent bubbles up from the slider's thumb, so registering on the slider
    // itself catches it.
    base.AssociatedObject.AddHandler(Thumb.DragCompletedEvent, handler);
  }

  private void OnDragCompleted(object sender, RoutedEventArgs e)
  {
    // The slider holds a double, so the value is narrowed to float to match the property's
    // registered type; SetValue rejects a value of the wrong type.
    Value = (float)base.AssociatedObject.Value;
  }

  protected override void OnDetaching()
  {
    RoutedEventHandler handler = OnDragCompleted;
    // A delegate built from the same method on the same instance compares equal to the one added,
    // so this removes the earlier registration.
    base.AssociatedObject.RemoveHandler(Thumb.DragCompletedEvent, handler);
  }

}
