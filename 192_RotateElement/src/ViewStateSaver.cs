/*
 * Holds the fields needed to restore a view: the UI view, its corner points, its 3D orientation
 * and the view itself.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed partial class ViewStateSaver
{
	private UIView uiView;

	private IList<XYZ> viewCorners;

	private ViewOrientation3D orientation;

	private u savedState;

	private View view;

	public ViewStateSaver()
	{
	}
}
