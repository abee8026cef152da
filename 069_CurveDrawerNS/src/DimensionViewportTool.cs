/*
 * Shows a linear dimension preview and refreshes it whenever the viewport camera moves.
 */
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed partial class DimensionViewportTool : CurveShapeBase
{
	private readonly SketchElementView view;
	private LineSnapper firstSnapper;
	private LineSnapper secondSnapper;
	private XYZ firstPoint;
	private XYZ secondPoint;

	/// <summary>
	/// Colors the line model for dimensions, then creates the view against the Revit main window
	/// handle and shows it.
	/// </summary>
	public DimensionViewportTool(UIApplication application) : base(application)
	{
		viewProvider.ApplyColor(lineModel, ColorScheme.Dimension);
		view = selectionService.CreateView(LineMode.Linear, application.MainWindowHandle);
		viewHelper.Show(view);
	}

	public override void ViewportCameraChanged(object sender, RoutedEventArgs e)
	{
		UpdateDimension();
	}
}
