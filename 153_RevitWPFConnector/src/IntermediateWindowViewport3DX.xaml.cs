/*
 * Shows a small square marker over the intermediate viewport's root grid to mark a snap position.
 * SnapIndicator builds the rectangle once in its constructor and adds it to the grid. MoveTo
 * centres it on a WPF point and SetVisible shows or hides it, and both write to the element only
 * when the value actually changes. PointerState holds one tracked point as a corner index, a Revit
 * position and the matching WPF screen point.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using RevitWPFConnector.Model.Interaction.SnapToPoint;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Visibility = System.Windows.Visibility;

/// <summary>
/// Plain holder that pairs a corner index (initially -1) with its Revit model position and its WPF
/// screen point.
/// </summary>
internal sealed class PointerState
{
    /// <summary>
    /// Corner index.
    /// </summary>
    public int Index = -1;

    /// <summary>
    /// Revit XYZ Coordinates.
    /// </summary>
    public XYZ Position = new XYZ();

    /// <summary>
    /// WPF Coordinates.
    /// </summary>
    public Point ScreenPoint = new Point();
}

internal sealed class SnapIndicator : INotifyPropertyChanged
{
    #region Properties
    private Document doc;
    private UIDocument uiDocument;
    private UIApplication uiApplication;
    private SnapToPointOptions snapToPointOptions;
    private IntermediateWindowViewport3DX _intermediateWindowViewport3DX;
    private Rectangle _rectangle;
    private List<XYZ> _screenPoints = new List<XYZ>();
    #endregion

    #region Events
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region Constructors

    /// <summary>
    /// The rectangle is added to RootGrid here, so the window's grid must exist before
    /// construction. Left and top alignment make Margin act as an offset from the grid's top-left
    /// corner, and MoveTo relies on that.
    /// </summary>
    public SnapIndicator(Document doc, IntermediateWindowViewport3DX intermediateWindow, SnapToPointOptions snapToPointOptions)
    {
        this.doc = doc;
        uiDocument = new UIDocument(doc);
        _intermediateWindowViewport3DX = intermediateWindow;
        this.snapToPointOptions = snapToPointOptions;

        _rectangle = new System.Windows.Shapes.Rectangle
        {
            Width = 15,
            Height = 15,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            VerticalAlignment = System.Windows.VerticalAlignment.Top,
            Fill = new SolidColorBrush(Colors.Transparent),
            StrokeThickness = 2,
            Stroke = new SolidColorBrush(new Color { A = 255, R = 255, G = 0, B = 255 }),
            SnapsToDevicePixels = true,
        };
        intermediateWindow.RootGrid.Children.Add(_rectangle);
    }

    #endregion

    #region Notifier
    /// <summary>Raises the PropertyChanged event.</summary>
    private void OnPropertyChanged(string propertyName) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    #endregion

    #region Methods

    public void MoveTo(Point point)
    {
        if (_rectangle == null)
            return;

        // Offsets by half the rendered size so the square is centred on the point. For example,
        // point (100, 50) with a 15x15 rendered rectangle gives margin (92.5, 42.5). ActualWidth
        // and ActualHeight are 0 until the first layout pass, so before then the top-left corner
        // lands on the point.
        var desiredCoordinates = new { X = point.X - _rectangle.ActualWidth / 2, Y = point.Y - _rectangle.ActualHeight / 2 };
        var roundedDigits = 6;

        // Comparing at six decimal places stops tiny floating-point differences from counting as a
        // move, so Margin is written only when the position really changes.
        var result = !Math.Round(_rectangle.Margin.Left, roundedDigits).Equals(Math.Round(desiredCoordinates.X, roundedDigits))
            || !Math.Round(_rectangle.Margin.Top, roundedDigits).Equals(Math.Round(desiredCoordinates.Y, roundedDigits));
        if (result)
            _rectangle.Margin = new Thickness(desiredCoordinates.X, desiredCoordinates.Y, 0, 0);
    }

    public double GetWidth()
    {
        // Returns 0 when there is no rectangle, and the value is also 0 before the first layout
        // pass.
        return _rectangle == null ? 0 : _rectangle.ActualWidth;
    }

    public double GetHeight()
    {
        return _rectangle == null ? 0 : _rectangle.ActualHeight;
    }

    public void SetVisible(bool isVisible)
    {
        if (_rectangle == null)
            return;

        // Hidden, unlike Collapsed, keeps the rectangle's layout slot, so hiding it does not
        // reflow the grid.
        var visibility = isVisible ? Visibility.Visible : Visibility.Hidden;

        var result = !_rectangle.Visibility.Equals(visibility);
        if (result)
            _rectangle.Visibility = visibility;
    }
    #endregion
}
