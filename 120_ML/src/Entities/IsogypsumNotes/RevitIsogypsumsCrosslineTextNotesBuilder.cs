/*
 * Creates elevation text notes where a crossline meets isogypsum curves in a view and records them
 * for that crossline. The first two overloads get the intersections from a reference plane or from
 * two points, build a line for it and pass everything with a downward view direction to the third.
 * That overload drops underlying intersections, then walks the rest in order, creating and
 * orienting one note per intersection. Finally it either saves a new crossline record or refreshes
 * an existing one, depending on isNewStorageNeeded.
 */
namespace ML.Entities.IsogypsumNotes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.ExtensibleStorage;
	using Autodesk.Revit.UI;
	using ML.Common;
	using ML.Entities.CrossLine;
	using ML.Utils.Extensions;

	/// <summary>
	/// Построитель текстовых примечаний на пересечении изогипс
	/// с осями.
	/// </summary>
	public class RevitIsogypsumsCrosslineTextNotesBuilder
		: IIsogypsumsCrosslineTextNotesBuilder
	{
		private readonly ICrossLineIntersectionCollector _crossLineIntersectionCollector;

		private readonly IIsogypsumElevationNotesGenerator _generator;

		private readonly IProjectCrossLineStorage _projectCrossLineStorage;

		/// <summary>
		/// Создает экземпляр <see cref="RevitIsogypsumsCrosslineTextNotesBuilder"/>.
		/// </summary>
		/// <param name="crossLineIntersectionCollector"></param>
		/// <param name="elevationNotesGenerator"></param>
		/// <param name="projectCrossLineStorage"></param>
		public RevitIsogypsumsCrosslineTextNotesBuilder(
			ICrossLineIntersectionCollector crossLineIntersectionCollector,
			IIsogypsumElevationNotesGenerator elevationNotesGenerator,
			IProjectCrossLineStorage projectCrossLineStorage)
		{
			_crossLineIntersectionCollector = crossLineIntersectionCollector;
			_generator = elevationNotesGenerator;
			_projectCrossLineStorage = projectCrossLineStorage;
		}

		/// <inheritdoc />
		public void CreateIsogypsumCrosslineTextNotes(ReferencePlane crossline)
		{
			// The line runs from the bubble end to the free end, which fixes the tangent direction
			// later used to turn notes uphill.
			var centralLine = Line.CreateBound(crossline.BubbleEnd, crossline.FreeEnd);
			var iniIntersections = _crossLineIntersectionCollector.FindIsogypsums(crossline);

			// Игнорирует пересечения, находящиеся ниже отметки вида.
			// Исключает повторную нумерацию подоснов одной отметки.
			var intersections = SubMethods.RemoveUnderLyingIntersections(
				iniIntersections.ToList(),
				new UIDocument(crossline.Document).ActiveGraphicalView);
			var direction = XYZ.BasisZ.Negate();

			CreateIsogypsumCrosslineTextNotes(
				crossline.Document.ActiveView,
				centralLine,
				intersections,
				direction);
		}

		/// <inheritdoc />
		public void CreateIsogypsumCrosslineTextNotes(
			View view,
			XYZ startPoint,
			XYZ endPoint)
		{
			var inisIntersections = _crossLineIntersectionCollector.FindIsogypsums(view, startPoint, endPoint);

			var crossLine = Line.CreateBound(startPoint, endPoint);
			var viewDirection = XYZ.BasisZ.Negate();

			CreateIsogypsumCrosslineTextNotes(
				view,
				crossLine,
				inisIntersections,
				viewDirection);
		}

		/// <inheritdoc />
		public void CreateIsogypsumCrosslineTextNotes(
			View view,
			Line crossLine,
			IReadOnlyCollection<CrossLineIntersection> iniIntersections,
			XYZ viewDirection,
			bool isNewStorageNeeded = true)
		{
			// Игнорирует пересечения, находящиеся ниже отметки вида.
			// Исключает повторную нумерацию подоснов одной отметки.
			var intersections = SubMethods.RemoveUnderLyingIntersections(
				iniIntersections.ToList(),
				view);

			var textNotesIds = new List<ElementId>();
			// A linked list lets each node see its neighbours' elevations when its note is
			// oriented.
			var lastintersection = new LinkedList<CrossLineIntersection>(intersections).First;
			var textElevationIntersections = new List<CrossLineIntersection>();

			var filter = new ExtensibleStorageFilter(
				new Guid(SchemaGuids.IsogypsumElevation));

			while (lastintersection != null)
			{
				// The note is created before the filter check; only notes whose isogypsum carries
				// elevation data have their ids recorded.
				TextNote textElevation = CreateTextElevation(view, lastintersection, crossLine);
				if (!filter.PassesFilter(lastintersection.Value.Isogypsum))
				{
					lastintersection = lastintersection.Next;
					continue;
				}

				textNotesIds.Add(textElevation.Id);
				textElevationIntersections.Add(lastintersection.Value);
				lastintersection = lastintersection.Next;
			}

			if (textNotesIds.IsEmpty())
				return;

			if (isNewStorageNeeded)
			{
				// The isogypsums of all kept intersections are stored, not only those whose notes
				// were recorded.
				if (textElevationIntersections.IsNotNullOrEmpty())
					_projectCrossLineStorage.Save(view, crossLine, textNotesIds, intersections.Select(x => x.Isogypsum), viewDirection);
			}
			else
			{
				_projectCrossLineStorage.SetNewDataForExistingCrossLine(view, crossLine, textNotesIds, intersections.Select(x => x.Isogypsum));
			}
		}

		/// <summary>
		/// Orients the note so its up direction points toward rising elevation along the crossline,
		/// judged from the next intersection or, for the last one, the previous one; a lone
		/// intersection keeps its default orientation.
		/// </summary>
		private TextNote CreateTextElevation(
			View view,
			LinkedListNode<CrossLineIntersection> node,
			Curve crossLine)
		{
			var intersection = node.Value;

			var textElevation = _generator.CreateIsogypsumElevationNote(
				intersection.Isogypsum,
				intersection.Point,
				view);

			var revitTextNote = new RevitTextNote(textElevation);
			// The false flag makes Parameter a raw curve parameter rather than a normalized one;
			// the first derivative is scaled to a unit tangent.
			var originalCurveDirection = crossLine.ComputeDerivatives(intersection.Parameter, false).BasisX.Normalize();

			if (node.Next != null)
			{
				// Example: elevations 100 then 101 along the line keep the tangent as uphill,
				// while 101 then 100 reverse it; a negative dot product with the note's up
				// direction then flips the note by 180 degrees.
				var direction = node.Next.Value.Elevation.IsAlmostEqualToOrMoreThan(intersection.Elevation)
					? originalCurveDirection
					: -originalCurveDirection;

				var isReverseDirection = Math.Sign(revitTextNote.UpDirection.DotProduct(direction)) == -1;
				if (isReverseDirection)
				{
					revitTextNote.Rotate();
				}
			}
			else if (node.Previous != null)
			{
				// For the last node the test is mirrored: a previous elevation at or below this
				// one means the ground rises along the tangent.
				var direction = node.Previous.Value.Elevation.IsAlmostEqualToOrLessThan(intersection.Elevation)
					? originalCurveDirection
					: -originalCurveDirection;

				var isReverseDirection = Math.Sign(revitTextNote.UpDirection.DotProduct(direction)) == -1;
				if (isReverseDirection)
				{
					revitTextNote.Rotate();
				}
			}

			return textElevation;
		}
	}
}
