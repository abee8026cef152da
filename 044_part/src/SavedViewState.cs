/*
 * Holds a view's saved state: its UIView, zoom corners, 3D orientation, snapshot and View; the
 * constructor sets none of them.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
internal sealed partial class SavedViewState
{
	private UIView uiView;
	private IList<XYZ> zoomCorners;
	private ViewOrientation3D orientation;
	private ViewSnapshot snapshot;
	private View view;
	public SavedViewState()
	{
	}
}
