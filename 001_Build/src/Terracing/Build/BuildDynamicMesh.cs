/*
 * Builds Revit floors, footprint roofs or ceilings from contour levels and rounds heights up to a
 * configured step. Each Create method reads the element type from TerracingSettings.ProductType
 * and picks a level, all inside one transaction. It then makes one element per outer loop, moves
 * the elements by Z through TranslationObject, and cuts every hole loop as an opening. Failures on
 * a single loop, opening or regeneration are swallowed, so the transaction still commits with
 * whatever was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Terracing.Entities;
using Terracing.Settings;

namespace Terracing.Build
{
	public static partial class BuildDynamicMesh
	{
		/// <summary>
		/// Returns at once on an empty list, so no transaction is opened. Unlike roofs and
		/// ceilings, floors are moved by Z only after all openings are cut.
		/// </summary>
		public static void CreateFloors(Element sourceElement, List<ContourLevel> contoursOnLevel, double Z) {
			if (contoursOnLevel.Count == 0)
				return;

			using (Transaction transaction = new Transaction(GlobalVars.Doc)) {
				transaction.Start(TransactionLabels.Get(-556112328));
				FloorType floorType = TerracingSettings.ProductType as FloorType;

				// The source element's own level is used only when it is a Floor with a valid
				// LevelId; otherwise the first Level the collector returns is used.
				Level level = null;
				if (sourceElement is Floor && sourceElement.LevelId != ElementId.InvalidElementId)
					level = GlobalVars.Doc.GetElement(sourceElement.LevelId) as Level;
				if (level == null)
					level = new FilteredElementCollector(GlobalVars.Doc).OfClass(typeof(Level)).FirstOrDefault() as Level;

				List<Floor> floors = new List<Floor>();
				foreach (ContourLevel contourLevel in contoursOnLevel) {
					// Item2 marks a hole; Item1 is the loop itself.
					List<CurveLoop> outerLoops = contourLevel.Contours.Where(c => !c.Item2).Select(c => c.Item1).ToList();
					foreach (CurveLoop loop in outerLoops) {
						try {
							// Each outer loop becomes its own floor; a loop that Revit rejects
							// adds nothing to the list.
							Floor floor = Floor.Create(sourceElement.Document, new List<CurveLoop> { loop }, floorType.Id, level.Id);
							floors.Add(floor);
						} catch (Exception) {
						}
					}

					try {
						// Regenerates so the floors created so far have geometry before openings
						// are cut into them.
						sourceElement.Document.Regenerate();
					} catch {
					}

					List<CurveLoop> holeLoops = contourLevel.Contours.Where(c => c.Item2).Select(c => c.Item1).ToList();
					foreach (CurveLoop loop in holeLoops) {
						CurveArray profile = new CurveArray();
						foreach (Curve curve in loop)
							profile.Append(curve);

						// The floor list is not reset per contour level, so a hole loop is also
						// cut into floors from earlier levels; failures, e.g. where the hole
						// misses a floor, are ignored.
						foreach (Floor floor in floors) {
							try {
								sourceElement.Document.Create.NewOpening(floor, profile, false);
							} catch (Exception) {
							}
						}
					}
				}

				// Floors are created at the chosen level's elevation and only then shifted by Z.
				foreach (Floor floor in floors)
					TranslationObject(floor, Z);

				transaction.Commit();
			}
		}

		/// <summary>
		/// Same flow as CreateFloors, except that openings are cut only after every roof has been
		/// created and moved.
		/// </summary>
		public static void CreateRoofs(Element sourceElement, List<ContourLevel> contoursOnLevel, double Z) {
			if (contoursOnLevel.Count == 0)
				return;

			using (Transaction transaction = new Transaction(GlobalVars.Doc)) {
				transaction.Start(TransactionLabels.Get(-556112340));
				RoofType roofType = TerracingSettings.ProductType as RoofType;

				Level level = null;
				if (sourceElement is Floor && sourceElement.LevelId != ElementId.InvalidElementId)
					level = GlobalVars.Doc.GetElement(sourceElement.LevelId) as Level;
				if (level == null)
					level = new FilteredElementCollector(GlobalVars.Doc).OfClass(typeof(Level)).FirstOrDefault() as Level;

				List<FootPrintRoof> roofs = new List<FootPrintRoof>();
				foreach (ContourLevel contourLevel in contoursOnLevel) {
					List<CurveLoop> outerLoops = contourLevel.Contours.Where(c => !c.Item2).Select(c => c.Item1).ToList();
					foreach (CurveLoop loop in outerLoops) {
						CurveArray footprint = new CurveArray();
						foreach (Curve curve in loop)
							footprint.Append(curve);

						try {
							ModelCurveArray modelCurves = new ModelCurveArray();
							// NewFootPrintRoof takes a CurveArray footprint, so each loop is first
							// copied curve by curve; the model curves it outputs are not used.
							FootPrintRoof roof = sourceElement.Document.Create.NewFootPrintRoof(footprint, level, roofType, out modelCurves);
							roofs.Add(roof);
						} catch (Exception) {
						}
					}
				}

				try {
					sourceElement.Document.Regenerate();
				} catch {
				}

				// The regeneration before and after this move lets the openings below be cut
				// against the roofs' final positions.
				foreach (FootPrintRoof roof in roofs)
					TranslationObject(roof, Z);

				try {
					sourceElement.Document.Regenerate();
				} catch {
				}

				foreach (ContourLevel contourLevel in contoursOnLevel) {
					List<CurveLoop> holeLoops = contourLevel.Contours.Where(c => c.Item2).Select(c => c.Item1).ToList();
					foreach (CurveLoop loop in holeLoops) {
						CurveArray profile = new CurveArray();
						foreach (Curve curve in loop)
							profile.Append(curve);

						foreach (FootPrintRoof roof in roofs) {
							try {
								sourceElement.Document.Create.NewOpening(roof, profile, false);
							} catch (Exception) {
							}
						}
					}
				}

				transaction.Commit();
			}
		}

		/// <summary>
		/// Follows the roof order: create all ceilings, regenerate, move by Z, regenerate, then cut
		/// every hole loop into every ceiling.
		/// </summary>
		public static void CreateCeilings(Element sourceElement, List<ContourLevel> contoursOnLevel, double Z) {
			if (contoursOnLevel.Count == 0)
				return;

			using (Transaction transaction = new Transaction(GlobalVars.Doc)) {
				transaction.Start(TransactionLabels.Get(-556112303));
				CeilingType ceilingType = TerracingSettings.ProductType as CeilingType;

				Level level = null;
				if (sourceElement is Floor && sourceElement.LevelId != ElementId.InvalidElementId)
					level = GlobalVars.Doc.GetElement(sourceElement.LevelId) as Level;
				if (level == null)
					level = new FilteredElementCollector(GlobalVars.Doc).OfClass(typeof(Level)).FirstOrDefault() as Level;

				List<Ceiling> ceilings = new List<Ceiling>();
				foreach (ContourLevel contourLevel in contoursOnLevel) {
					List<CurveLoop> outerLoops = contourLevel.Contours.Where(c => !c.Item2).Select(c => c.Item1).ToList();
					foreach (CurveLoop loop in outerLoops) {
						try {
							Ceiling ceiling = Ceiling.Create(sourceElement.Document, new List<CurveLoop> { loop }, ceilingType.Id, level.Id);
							ceilings.Add(ceiling);
						} catch (Exception) {
						}
					}
				}

				try {
					sourceElement.Document.Regenerate();
				} catch {
				}

				foreach (Ceiling ceiling in ceilings)
					TranslationObject(ceiling, Z);

				try {
					sourceElement.Document.Regenerate();
				} catch {
				}

				foreach (ContourLevel contourLevel in contoursOnLevel) {
					List<CurveLoop> holeLoops = contourLevel.Contours.Where(c => c.Item2).Select(c => c.Item1).ToList();
					foreach (CurveLoop loop in holeLoops) {
						CurveArray profile = new CurveArray();
						foreach (Curve curve in loop)
							profile.Append(curve);

						foreach (Ceiling ceiling in ceilings) {
							try {
								sourceElement.Document.Create.NewOpening(ceiling, profile, false);
							} catch (Exception) {
							}
						}
					}
				}

				transaction.Commit();
			}
		}

		/// <summary>
		/// Rounds a height up to the next multiple of TerracingSettings.HeightRoundOff, working in
		/// document display units and returning internal units.
		/// </summary>
		public static double HeightRoundOff(Document doc, double height) {
			int digits = 9;
			height = Math.Round(GlobalVars.clOldConnector.ConvertFromInternalUnits(doc, height, InternalUnitType.Length), digits);
			double step = Math.Round(GlobalVars.clOldConnector.ConvertFromInternalUnits(doc, TerracingSettings.HeightRoundOff, InternalUnitType.Length), digits);
			// Rounding the quotient to 9 digits first stops float noise such as 4.0000000001 from
			// being raised to 5. Example: height 2.34, step 0.5 gives 4.68, ceiling 5, result 2.5.
			double rounded = Math.Ceiling(Math.Round(height / step, digits));
			rounded *= step;
			return GlobalVars.clOldConnector.ConvertToInternalUnits(doc, rounded, InternalUnitType.Length);
		}
	}
}
