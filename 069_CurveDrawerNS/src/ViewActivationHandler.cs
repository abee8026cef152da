/*
 * An EnvCurveSource that keeps a UI document and an active UIView. Its holders keep
 * view-activation event arguments, or a view with a transform.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

internal sealed class ViewActivationHandler : EnvCurveSource
{
	private UIDocument uiDocument;

	private UIView activeView;

	private sealed class ViewActivatedContext
	{
		public ViewActivatedEventArgs args;
	}

	private sealed class ViewTransformContext
	{
		public View view;

		public Transform transform;
	}
}
