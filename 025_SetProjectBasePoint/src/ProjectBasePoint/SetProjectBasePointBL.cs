using Autodesk.Revit.DB;
using SetProjectBasePoint.Handlers;
using System;
using System.Globalization;
using clLengthUnit;
using prjOldConnector;

namespace SetProjectBasePoint.ProjectBasePoint
{
	/// <summary>
	/// Each overload writes the active project location's position inside its own transaction, so
	/// every call is one undoable change; north rotation is always passed negated.
	/// </summary>
	public static class SetProjectBasePointBL
	{
		public static void SetProjectBasePoint(BasePointLocation projBP, ResPoint point, CoordinateSystem cs, Document doc, XYZ needToMoveSurvey, double pntHeight)
		{
			// Invariant culture with NumberStyles.Any means a comma is never read as the decimal
			// separator; if either coordinate fails to parse, nothing is changed and no
			// transaction starts.
			bool isX = double.TryParse(point.CoordX, NumberStyles.Any, CultureInfo.InvariantCulture, out double x);
			bool isY = double.TryParse(point.CoordY, NumberStyles.Any, CultureInfo.InvariantCulture, out double y);
			double z = 0.0;

			if (!isX || !isY)
			{
				return;
			}
			else
			{
				clOldConnector oldConnector = new clOldConnector(doc);

				XYZ needToMove = null;

				string unit = cs.unit;
				string _to = RevitRepository.Dm2Feet;

				// Values in any unit other than RevitRepository.Dm2Feet are converted from
				// millimetres to feet; in that unit they are only divided by ten, e.g. 12345
				// becomes 1234.5.
				if (unit != _to)
				{
					clLengthUnit from = new clLengthUnit(clLengthUnit.UnitsName.UnitMilimetrs);
					clLengthUnit to = new clLengthUnit(clLengthUnit.UnitsName.UnitFoot);

					y = oldConnector.Convert(y, from, to);
					x = oldConnector.Convert(x, from, to);
				}
				else
				{
					y = y / 10;
					x = x / 10;
				}

				z = pntHeight;

				ProjectLocation projLoc = doc.ActiveProjectLocation;

				using (Transaction transaction = new Transaction(doc))
				{
					transaction.Start(MultiLanguageText.Trans_Name_Group);

					// The angle is negated before it reaches the project position, so a positive
					// AngleToNorth turns the position the opposite way.
					ProjectPosition position = doc.Application.Create.NewProjectPosition(x, y, z, -projBP.AngleToNorth);
					needToMove = needToMoveSurvey;
					projLoc.SetProjectPosition(needToMove, position);

					transaction.Commit();
				}
			}
		}

		public static void SetProjectBasePoint(BasePointLocation projBP, PointCloudEntity pointCloudEntity, Document doc, double pntHeight, bool setElevation, XYZ needToMoveSurvey)
		{
			double z = 0.0;
			double modelZ = pointCloudEntity.PointCloudOriginInRevitModelCoordinates.Z;

			// With setElevation the typed height becomes the elevation and the cloud origin's
			// model Z is dropped, so the height is not counted twice; otherwise elevation stays 0
			// and the model Z is kept.
			if (setElevation)
			{
				z = pntHeight;
				modelZ = 0;
			}
			else
			{
				z = 0;
			}

			ProjectLocation projLoc = doc.ActiveProjectLocation;

			using (Transaction transaction = new Transaction(doc))
			{
				transaction.Start(MultiLanguageText.Trans_Name_Group);

				ProjectPosition position = doc.Application.Create.NewProjectPosition(pointCloudEntity.PointCloudOrigin.X, pointCloudEntity.PointCloudOrigin.Y, z, -pointCloudEntity.RotationAngleZRadians);
				XYZ needToMove = new XYZ(pointCloudEntity.PointCloudOriginInRevitModelCoordinates.X, pointCloudEntity.PointCloudOriginInRevitModelCoordinates.Y, modelZ);
				// The survey offset is added to the cloud origin so the position is applied at
				// that shifted model point.
				needToMove += needToMoveSurvey;
				projLoc.SetProjectPosition(needToMove, position);

				transaction.Commit();
			}
		}

		public static void SetProjectBasePoint(BasePointLocation point, Document doc, XYZ needToMoveSurvey, double pntHeight)
		{
			ProjectLocation projLoc = doc.ActiveProjectLocation;

			using (Transaction transaction = new Transaction(doc))
			{
				transaction.Start(MultiLanguageText.Trans_Name_Group);

				ProjectPosition position = doc.Application.Create.NewProjectPosition(point.EastWest, point.NorthSouth, pntHeight, -point.AngleToNorth);
				XYZ needToMove = needToMoveSurvey;
				projLoc.SetProjectPosition(needToMove, position);

				transaction.Commit();
			}
		}

		public static void SetProjectBasePoint(Document doc, PickedPoint point, XYZ needToMoveSurvey)
		{
			ProjectLocation projLoc = doc.ActiveProjectLocation;

			ProjectPosition position = null;
			XYZ needToMove = XYZ.Zero;

			using (Transaction transaction = new Transaction(doc))
			{
				transaction.Start(MultiLanguageText.Trans_Name_Group);

				// Unlike the overload that takes a height, this one keeps the picked point's Z and
				// uses the set Z as elevation.
				needToMove = new XYZ(point.RealCoords.X, point.RealCoords.Y, point.RealCoords.Z);

				position = doc.Application.Create.NewProjectPosition(point.SettedCoordsInternal.X,
					point.SettedCoordsInternal.Y,
					point.SettedCoordsInternal.Z,
					-ApplicationSettings.RotAngl);

				needToMove += needToMoveSurvey;

				projLoc.SetProjectPosition(needToMove, position);
				transaction.Commit();
			}
		}

		public static void SetProjectBasePoint(Document doc, PickedPoint point, double pntHeight, XYZ needToMoveSurvey)
		{
			ProjectLocation projLoc = doc.ActiveProjectLocation;

			ProjectPosition position = null;

			clOldConnector oldConnector = new clOldConnector(doc);

			using (Transaction transaction = new Transaction(doc))
			{
				transaction.Start(MultiLanguageText.Trans_Name_Group);

				// Model Z is zeroed here because pntHeight supplies the elevation.
				XYZ needToMove = new XYZ(point.RealCoords.X, point.RealCoords.Y, 0.0);
				needToMove += needToMoveSurvey;

				position = doc.Application.Create.NewProjectPosition(point.SettedCoordsInternal.X,
					point.SettedCoordsInternal.Y,
					pntHeight,
					-ApplicationSettings.RotAngl);

				projLoc.SetProjectPosition(needToMove, position);
				transaction.Commit();
			}
		}
	}
}
