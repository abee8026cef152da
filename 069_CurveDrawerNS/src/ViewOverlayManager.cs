/*
 * An IViewActivator that maps each view's element id to a list of line projectors, and keeps the
 * UI document and the open views.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class ViewOverlayManager : IViewActivator
{
	private Dictionary<ElementId, IList<LinesProjector>> projectorsByView;

	private UIDocument uiDocument;

	private IList<UIView> openViews;

	private sealed class OverlayContext
	{
		public ViewOverlayManager owner;

		public Transform transform;
	}

	private sealed class ViewContext
	{
		public View view;
	}
}
