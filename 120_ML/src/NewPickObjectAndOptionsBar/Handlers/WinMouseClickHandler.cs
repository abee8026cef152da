/*
 * Turns a left mouse click in the Revit view into a model coordinate and keeps it as
 * PickedRevitCoordinate. It then flags that a line should be drawn and posts Escape to cancel the
 * running selection.
 */
#region Namespaces

using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

#endregion

namespace ML.NewPickObjectAndOptionsBar.Handlers
{
	public class WinMouseClickHandler
	{
		private UIDocument _uidoc;
		private XYZ _pickedRevitCoordinate;

		public WinMouseClickHandler(UIDocument uidoc)
		{
			_uidoc = uidoc;
			_pickedRevitCoordinate = null;
		}

		public XYZ PickedRevitCoordinate
		{
			get => _pickedRevitCoordinate;
			set => _pickedRevitCoordinate = value;
		}

		public void Subscribe()
		{
		}

		private void OnMouseClicked(object sender, MouseEventArgs e)
		{
			// Clicks are ignored while the shared settings mark a front or back view.
			if (ApplicationSettings.IsFrontOrBackView)
				return;
			if (e.Button == MouseButtons.Left)
			{
				XYZ newPoint
					= WindowCoordinateTransformer.FromScreenToRevit(_uidoc, e.Location);
				// Clicks outside the view window give null and are ignored.
				if (newPoint == null) 
					return;
				_pickedRevitCoordinate
					= newPoint;
				ApplicationSettings.NeedToDrawLine = NeedToDrawLine.DrawLine;
				WindowHandlers.CancelSelection();
			}
		}

		public void Unsubscribe()
		{
		}
	}
}
