using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Terracing.Settings;
using Terracing.Entities;
using Terracing.Geometry;




namespace Terracing.Build
{
	/// <summary>
	/// Each method runs in one transaction and returns at once when no contour levels are given.
	/// </summary>
	public static class BuildDynamicMesh
	{
		public static void CreateFloors(Element sourceElement, List<ContourLevel> contoursOnLevel, double Z)
		{
			if(contoursOnLevel.Count.Equals(0))
				return;

			using(Transaction tr = new Transaction(GlobalVars.Doc))
			{
				tr.Start("Create floors");

				FloorType ft = TerracingSettings.ProductType as FloorType;
				Level level = null;
				if(sourceElement is Floor)
				{
					if(!sourceElement.LevelId.Equals(ElementId.InvalidElementId))
						level = GlobalVars.Doc.GetElement(sourceElement.LevelId) as Level;
				}

				// Falls back to the first level in the document when the source is not a floor or
				// has no level.
				if(level == null)
					level = new FilteredElementCollector(GlobalVars.Doc).OfClass(typeof(Level)).FirstOrDefault() as Level;

				List<Floor> buildFloors = new List<Floor>();

				tr.Commit();
			}
		}

		public static void CreateRoofs(Element sourceElement, List<ContourLevel> contoursOnLevel, double Z)
		{
			if(contoursOnLevel.Count.Equals(0))
				return;

			using(Transaction tr = new Transaction(GlobalVars.Doc))
			{
				tr.Start("Create roofs");

				RoofType rt = TerracingSettings.ProductType as RoofType;
				Level level = null;
				if(sourceElement is Floor)
				{
					if(!sourceElement.LevelId.Equals(ElementId.InvalidElementId))
						level = GlobalVars.Doc.GetElement(sourceElement.LevelId) as Level;
				}

				if(level == null)
					level = new FilteredElementCollector(GlobalVars.Doc).OfClass(typeof(Level)).FirstOrDefault() as Level;

				List<FootPrintRoof> buildRoofs = new List<FootPrintRoof>();

				foreach(ContourLevel cl in contoursOnLevel)
				{
					// Item2 false marks an outer boundary; each outer loop becomes its own
					// footprint roof.
					List<CurveLoop> outers = cl.Contours.Where(x => !x.Item2).Select(x => x.Item1).ToList();
					foreach(CurveLoop cLoop in outers)
					{
						CurveArray crvArr = new CurveArray();
						foreach(Curve c in cLoop)
							crvArr.Append(c);

						try
						{
							ModelCurveArray mca = new ModelCurveArray();
							// A roof that fails to build is skipped, so fewer roofs than outer
							// loops can come out.
							FootPrintRoof roof = sourceElement.Document.Create.NewFootPrintRoof(crvArr, level, rt, out mca);
							buildRoofs.Add(roof);
						}
						catch(Exception ex)
						{

						}
					}
				}

				try
				{
					// Roofs have no geometry until regenerated, so they must be regenerated before
					// their top faces can be read for the move.
					sourceElement.Document.Regenerate();
				}
				catch { }

				foreach(FootPrintRoof roof in buildRoofs)
				{
					TranslationObject(roof, Z);
				}

				try
				{
					sourceElement.Document.Regenerate();
				}
				catch { }

				foreach(ContourLevel cl in contoursOnLevel)
				{
					// Every inner loop is tried as an opening in every roof from all contour
					// levels, and failures are ignored, so a loop that lies outside a given roof
					// is skipped.
					List<CurveLoop> inners = cl.Contours.Where(x => x.Item2).Select(x => x.Item1).ToList();
					foreach(CurveLoop cLoop in inners)
					{
						CurveArray crvArr = new CurveArray();
						foreach(Curve c in cLoop)
							crvArr.Append(c);

						foreach(FootPrintRoof roof in buildRoofs)
						{
							try
							{
								Opening op = sourceElement.Document.Create.NewOpening(roof, crvArr, false);
							}
							catch(Exception ex)
							{

							}
						}
					}
				}

				tr.Commit();
			}
		}

		public static void CreateCeilings(Element sourceElement, List<ContourLevel> contoursOnLevel, double Z)
		{
			if(contoursOnLevel.Count.Equals(0))
				return;

			using(Transaction tr = new Transaction(GlobalVars.Doc))
			{
				tr.Start("Create ceilings");

				CeilingType ct = TerracingSettings.ProductType as CeilingType;
				Level level = null;
				if(sourceElement is Floor)
				{
					if(!sourceElement.LevelId.Equals(ElementId.InvalidElementId))
						level = GlobalVars.Doc.GetElement(sourceElement.LevelId) as Level;
				}

				if(level == null)
					level = new FilteredElementCollector(GlobalVars.Doc).OfClass(typeof(Level)).FirstOrDefault() as Level;

				List<Ceiling> buildCeilings = new List<Ceiling>();

				try
				{
					sourceElement.Document.Regenerate();
				}
				catch { }

				foreach(Ceiling ceil in buildCeilings)
				{
					TranslationObject(ceil, Z);
				}

				try
				{
					sourceElement.Document.Regenerate();
				}
				catch { }

				foreach(ContourLevel cl in contoursOnLevel)
				{
					List<CurveLoop> inners = cl.Contours.Where(x => x.Item2).Select(x => x.Item1).ToList();
					foreach(CurveLoop cLoop in inners)
					{
						CurveArray crvArr = new CurveArray();
						foreach(Curve c in cLoop)
							crvArr.Append(c);

						foreach(Ceiling ceil in buildCeilings)
						{
							try
							{
								Opening op = sourceElement.Document.Create.NewOpening(ceil, crvArr, false);
							}
							catch(Exception ex)
							{

							}
						}
					}
				}

				tr.Commit();
			}
		}

		public static void TranslationObject(HostObject hostObject, double currentZ)
		{
			Face topFace = GeometryFunctions.GetTopFaces(hostObject).FirstOrDefault();
			if(topFace != null)
			{
				try
				{
					// Rounding to 9 places keeps tiny floating noise in the face height from
					// producing a nonzero move; the first point of the first edge loop stands for
					// the whole top face, so a sloped top would give one arbitrary corner's
					// height.
					double currZ = Math.Round(topFace.GetEdgesAsCurveLoops().FirstOrDefault().FirstOrDefault().GetEndPoint(0).Z, 9);
					// The move is relative, so it sets the top face to exactly Z whatever height
					// the element was created at.
					double offsetZ = currentZ - currZ;
					ElementTransformUtils.MoveElement(hostObject.Document, hostObject.Id, offsetZ * XYZ.BasisZ);
				}
				catch
				{
					// If the top face has no edge loops, the element is left unmoved and neither
					// the offset nor the rounding is applied.
					return;
				}
			}

			//"Заглубление от высоты ступени" TerracingSettings.OffsetFromStepElevation
			try
			{
				// Regenerating before the next move makes the later top-face read see the moved
				// geometry rather than the old position.
				hostObject.Document.Regenerate();
			}
			catch { }

			// The offset is added as it stands, so a negative setting lowers the element and a
			// positive one raises it; zero skips the move.
			if(!TerracingSettings.OffsetFromStepElevation.Equals(0))
			{
				var translate = TerracingSettings.OffsetFromStepElevation * XYZ.BasisZ;
				ElementTransformUtils.MoveElement(hostObject.Document, hostObject.Id, translate);

				try
				{
					hostObject.Document.Regenerate();
				}
				catch { }
			}

			//"Округление по высоте" TerracingSettings.HeightRoundOff
			if(!TerracingSettings.HeightRoundOff.Equals(0))
			{
				// The top face is read again because the element has moved since the first read.
				topFace = GeometryFunctions.GetTopFaces(hostObject).FirstOrDefault();
				if(topFace != null)
				{
					double currZ = Math.Round(topFace.GetEdgesAsCurveLoops().FirstOrDefault().FirstOrDefault().GetEndPoint(0).Z, 9);
					double newZ = HeightRoundOff(hostObject.Document, currZ);
					double offsetZ = newZ - currZ;

					if(!offsetZ.Equals(0))
					{
						ElementTransformUtils.MoveElement(hostObject.Document, hostObject.Id, offsetZ * XYZ.BasisZ);
					}
				}

				try
				{
					hostObject.Document.Regenerate();
				}
				catch { }
			}
		}


		/// <summary>
		/// Округление по высоте
		/// </summary>
		/// <param name="doc">Докумен</param>
		/// <param name="height">Высота корпуса</param>
		/// <returns>Высота корпуса</returns>
		public static double HeightRoundOff(Document doc, double height)
		{
			int roundOff = 9;

			height = Math.Round(GlobalVars.clOldConnector.ConvertFromInternalUnits(doc, height, InternalUnitType.DISTANCE), roundOff);
			var HeightRoundOff = Math.Round(GlobalVars.clOldConnector.ConvertFromInternalUnits(doc, TerracingSettings.HeightRoundOff, InternalUnitType.DISTANCE), roundOff);

			// Rounds up to the next multiple of the step in display units; with a step of 0.5 and
			// a height of 3.2, 6.4 becomes 7 and the result is 3.5, while 3.0 stays 3.0 and a
			// negative height moves toward zero.
			var check = (double) height / (double) HeightRoundOff;
			var ciel = Math.Ceiling(check);
			ciel *= HeightRoundOff;
			ciel = GlobalVars.clOldConnector.ConvertToInternalUnits(doc, ciel, InternalUnitType.DISTANCE);

			return ciel;
		}
	}
}
