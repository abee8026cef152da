using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SetProjectBasePoint.Handlers;
using SetProjectBasePoint.MultiLang;
using SetProjectBasePoint.WPF;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SetProjectBasePoint.ProjectBasePoint
{
	/// <summary>
	/// Reference points: each one picked in the model and given its real coordinates in InputXY.
	/// The first point places the base point; the others give the rotation and the fit tolerance.
	/// </summary>
	public static class PointsBL
	{
		/// <summary>
		/// Picks points until the user cancels a pick or closes InputXY without OK.
		/// </summary>
		public static void PickPoints(UIApplication uiapp, bool isPointCloud)
		{
			UIDocument uidoc = uiapp.ActiveUIDocument;
			ApplicationSettings.Points = ApplicationSettings.Points ?? new List<PickedPoint>();
			while (true)
			{
				XYZ picked;
				try
				{
					picked = uidoc.Selection.PickPoint(MultiLangController.GetStringValueByVariableName("pickObjectPickRequiredPoints"));
				}
				catch (Exception)
				{
					return;
				}
				ApplicationSettings.IsPointPicked = IsPointPicked.Unpicked;
				new InputXY().Show(new InputCoordinatesViewModel(uidoc.Document), uiapp, isPointCloud);
				// InputXY's OK (or its closing) cancels this wait.
				try { uidoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Nothing, ""); }
				catch (Exception) { }
				if (ApplicationSettings.IsPointPicked != IsPointPicked.Yes)
					return;
				var point = new PickedPoint
				{
					RealCoords = picked,
					SettedCoords = (ApplicationSettings.X, ApplicationSettings.Y, ApplicationSettings.Z),
					SettedCoordsInternal = new XYZ(ApplicationSettings.XInternal, ApplicationSettings.YInternal, isPointCloud ? ApplicationSettings.ZInternal : ApplicationSettings.PntHeight)
				};
				point.FlatPoint();
				ApplicationSettings.Points.Add(point);
				Modes.UserForm?.SetCurrentPoints();
			}
		}

		/// <summary>
		/// Sets RotAngl from the first two points (model direction against real direction) and each
		/// point's target in model coordinates; false when no point was picked.
		/// </summary>
		public static bool FindingPointsTrueLocation(UIDocument uidoc, bool isPointCloud)
		{
			List<PickedPoint> points = ApplicationSettings.Points;
			if (points == null || points.Count == 0)
				return false;
			PickedPoint first = points[0];
			double angle = 0;
			if (points.Count > 1)
			{
				XYZ model = points[1].RealCoordsFlat - first.RealCoordsFlat;
				XYZ real = points[1].SettedCoordsInternalFlat - first.SettedCoordsInternalFlat;
				angle = Math.Atan2(real.Y, real.X) - Math.Atan2(model.Y, model.X);
			}
			ApplicationSettings.RotAngl = angle;
			Transform toModel = Transform.CreateRotation(XYZ.BasisZ, -angle);
			foreach (PickedPoint p in points)
			{
				p.TargetCoordsInternalFlat = first.RealCoordsFlat + toModel.OfVector(p.SettedCoordsInternalFlat - first.SettedCoordsInternalFlat);
				p.TargetElevation = p.SettedCoordsInternal.Z;
			}
			return true;
		}

		/// <summary>
		/// The largest plan distance between a picked point and where its real coordinates put it.
		/// </summary>
		public static double CalculateResultTolerance(Document doc, List<PickedPoint> points) =>
			points.Max(p => p.RealCoordsFlat.DistanceTo(p.TargetCoordsInternalFlat));
	}
}
