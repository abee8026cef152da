/*
 * Creates a snap marker, a 15×15 transparent square with a 2-pixel opaque magenta outline aligned
 * top-left. It adds the marker to the window's root grid on construction. It keeps the document, a
 * UIDocument built from it, the snap options and a list of model points.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitWPFConnector.IntermediateModel.UI.Windows;
using RevitWPFConnector.Model.Interaction.SnapToPoint;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Color = System.Windows.Media.Color;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Rectangle = System.Windows.Shapes.Rectangle;

internal sealed class SnapToPointController : INotifyPropertyChanged
{
	public SnapToPointController(Document doc, IntermediateWindowViewport3DX window, SnapToPointOptions snapToPointOptions)
	{
		this.Doc = doc;
		// Wraps the same document, so UI calls act on the document that was passed in.
		this.UiDoc = new UIDocument(doc);
		this.Window = window;
		this.SnapToPointOptions = snapToPointOptions;
		this.Rectangle = new Rectangle
		{
			Width = 15.0,
			Height = 15.0,
			HorizontalAlignment = HorizontalAlignment.Left,
			VerticalAlignment = VerticalAlignment.Top,
			Fill = new SolidColorBrush(Colors.Transparent),
			StrokeThickness = 2.0,
			Stroke = new SolidColorBrush(new Color
			{
				A = byte.MaxValue,
				R = byte.MaxValue,
				G = 0,
				B = byte.MaxValue
			}),
			SnapsToDevicePixels = true
		};
		// Added at construction, so the marker is in the window from the start.
		window.RootGrid.Children.Add(this.Rectangle);
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private Document Doc;

	private UIDocument UiDoc;

	private UIApplication UiApp;

	private SnapToPointOptions SnapToPointOptions;

	private IntermediateWindowViewport3DX Window;

	private Rectangle Rectangle;

	/// <summary>
	/// Starts empty.
	/// </summary>
	private List<XYZ> Points = new List<XYZ>();
}
