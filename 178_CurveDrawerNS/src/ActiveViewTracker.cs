/*
 * Follows which Revit view is active and converts model points to window pixels for that view; a
 * second class drives Revit with synthetic keystrokes. MapPoint(UIDocument) must run first. It
 * stores the document, subscribes to view activation and picks the current UI view, which
 * OnViewActivated keeps refreshing until StopTracking unsubscribes. The keyboard sender needs
 * Start(UIApplication) before Start() so it holds the main window handle.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class ActiveViewTracker : IPointMapper
{
	private UIDocument _uiDoc;
	private UIView _activeView;

	#region Interface Method(s)

	public void MapPoint(UIDocument uiDoc)
	{
		_uiDoc = uiDoc;
		_uiDoc.Application.ViewActivated += OnViewActivated;
		_activeView = _uiDoc.GetOpenUIViews().FirstOrDefault(v =>
(v.ViewId.Equals(_uiDoc.ActiveGraphicalView.Id)));
	}

	private void OnViewActivated(object o, ViewActivatedEventArgs e)
	{
		_activeView = _uiDoc.GetOpenUIViews().FirstOrDefault(v =>
			(v.ViewId.Equals(e.CurrentActiveView.Id)));
	}

	public Autodesk.Revit.DB.Transform GetViewTransform()
	{
		var view = _uiDoc.ActiveGraphicalView;
		var trans = GetActiveTransform(view);
		return trans;
	}

	/// <summary>
	/// One line runs along the view's right direction from the first zoom corner, and another along
	/// its up direction from the second. They meet at the corner level with the first, so the
	/// distance is the visible width in model units. For example, 100 units across an 800-pixel
	/// window gives 0.125.
	/// </summary>
	public double? GetModelUnitsPerPixel()
	{
		var rect = _activeView.GetWindowRectangle();
		double width = rect.Right - rect.Left;
		var corners = _activeView.GetZoomCorners();
		var origin = corners.FirstOrDefault();
		var anotherCorner = corners[1];
		var activeView = _uiDoc.ActiveGraphicalView;
		var xLine = Autodesk.Revit.DB.Line.CreateUnbound(origin, activeView.RightDirection);
		var yLine = Autodesk.Revit.DB.Line.CreateUnbound(anotherCorner, activeView.UpDirection);
		var intersection = CurveIntersector.GetIntersections(xLine, yLine).FirstOrDefault();
		if (intersection == null) return null;
		double dist = intersection.DistanceTo(origin);
		return dist / width;
	}

	public System.Windows.Point? MapPoint(Autodesk.Revit.DB.XYZ point)
	{
		var activeView = _uiDoc.ActiveGraphicalView;
		UIView uiView = _uiDoc.GetOpenUIViews().FirstOrDefault(v =>
			(v.ViewId.Equals(activeView.Id)));
		if (uiView == null) return null;
		var corners = uiView.GetZoomCorners();
		var trans = Autodesk.Revit.DB.Transform.Identity;
		trans.Origin = corners[0];
		trans.BasisX = activeView.RightDirection;
		trans.BasisY = activeView.UpDirection;
		trans.BasisZ = activeView.ViewDirection;
		// Points are expressed in the view's own axes with the first corner as origin, so the
		// second corner gives the visible width and height. Example: corner two at (100, 50) and
		// the point at (25, 10) give wParam 0.25 and hParam 0.2. With a window from left 0 to
		// right 800 and top 0 to bottom 400, x is 200 and y is 400 - 0.2 * 400 = 320.
		var pnts = corners.Select(pnt => trans.Inverse.OfPoint(pnt)).ToList();
		var pntTrans = trans.Inverse.OfPoint(point);
		if (pntTrans.X < 0 || pntTrans.X > pnts[1].X) return null;
		if (pntTrans.Y < 0 || pntTrans.Y > pnts[1].Y) return null;
		double wParam = pntTrans.X / pnts[1].X;
		if (wParam > 1 || wParam < 0) return null;
		double hParam = pntTrans.Y / pnts[1].Y;
		if (hParam > 1 || hParam < 0) return null;
		var rect = uiView.GetWindowRectangle();
		int x = (int)(rect.Left + wParam * (rect.Right - rect.Left));
		// Screen Y grows downward, so the height fraction is measured up from the window's bottom
		// edge.
		int y = (int)(rect.Bottom - hParam *
			(rect.Bottom - rect.Top));

		return new System.Windows.Point(x, y);
	}

	public void StopTracking()
	{
		_uiDoc.Application.ViewActivated -= OnViewActivated;
	}

	#endregion

	#region Non-Interface Method(s)

	/// <summary>
	/// The origin comes from the tracked view's first zoom corner, but the axes come from the view
	/// passed in. Returns null when no view is tracked.
	/// </summary>
	private Autodesk.Revit.DB.Transform GetActiveTransform(Autodesk.Revit.DB.View view)
	{
		UIView uiView = _activeView;
		if (uiView == null) return null;
		var corners = uiView.GetZoomCorners();
		var origin = corners.FirstOrDefault();
		var trans = Autodesk.Revit.DB.Transform.Identity;
		trans.Origin = origin;
		trans.BasisX = view.RightDirection;
		trans.BasisY = view.UpDirection;
		trans.BasisZ = view.ViewDirection;
		return trans;
	}

	#endregion
}

internal sealed class KeyboardInputSender : IWorkflow
{
	private const uint WM_KEYDOWN = 0x0100;
	private const int KEYEVENTF_KEYUP = 0x0002;
	private const byte VK_TAB = 0x09;
	private const byte VK_ESCAPE = 0x1B;
	private const byte VK_SPACE = 0x20;

	[DllImport("user32.dll", EntryPoint = "PostMessage")]
	private static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

	[DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
	private static extern void KeyboardEvent(byte virtualKey, byte scanCode, int flags, int extraInfo);

	private static IntPtr _mainWindowHandle = IntPtr.Zero;

	[STAThread]
	public void Start(UIApplication uiApp)
	{
		_mainWindowHandle = uiApp.MainWindowHandle;
	}

	/// <summary>
	/// Queues an Escape key-down to the main window with PostMessage, without waiting for it to be
	/// handled and without a matching key-up.
	/// </summary>
	public void Start()
	{
		PostMessage(_mainWindowHandle, WM_KEYDOWN, VK_ESCAPE, 0);
	}

	public void Pause()
	{
		PressKey(VK_ESCAPE);
	}

	public void Resume()
	{
		PressKey(VK_TAB);
	}

	public void Finish()
	{
		PressKey(VK_SPACE);
	}

	private void PressKey(byte key)
	{
		KeyDown(key);
		Thread.Sleep(10);
		KeyUp(key);
	}

	private void KeyUp(byte key)
	{
		KeyboardEvent(key, 0, KEYEVENTF_KEYUP, 0);
	}

	private void KeyDown(byte key)
	{
		KeyboardEvent(key, 0, 0, 0);
	}
}
