/*
 * Wraps a TextNote so it can be turned 180 degrees in its own view, have its text rewritten from
 * the elevation in its extensible storage, be unlinked from an isogypsum, and be tested against an
 * isogypsum curve. GetElevation reads the same schema the storage class writes. The text update
 * and the intersection test both return early when that data is missing.
 */
namespace ML.Entities.IsogypsumNotes
{
	using System;
	using System.Linq;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.ExtensibleStorage;
	using ML.Utils.Extensions;

	/// <summary>
	/// Обертка над текстовым примечанием <see cref="TextNote"/>.
	/// </summary>
	public class RevitTextNote
	{
		private readonly TextNote _textNote;

		/// <inheritdoc />
		public RevitTextNote(TextNote textNote)
		{
			_textNote = textNote;
		}

		/// <inheritdoc />
		public ElementId Id => _textNote.Id;

		/// <inheritdoc />
		public XYZ UpDirection => _textNote.UpDirection;

		/// <summary>
		/// Поворачивает примечание на 180 градусов вокруг текущих
		/// координат примечания.
		/// </summary>
		public void Rotate()
		{
			var document = _textNote.Document;
			var view = (View)document.GetElement(_textNote.OwnerViewId);

			// The bounding box is taken in the owner view; when there is none the note is left
			// unrotated.
			BoundingBoxXYZ bounding = _textNote.get_BoundingBox(view);
			if (bounding is null)
				return;

			var center = 0.5 * (bounding.Min + bounding.Max);

			// The axis passes through the box centre along BaseDirection × UpDirection, normal to
			// the text plane, so a half turn keeps the note in place and turns it upside down.
			var upDirectionPerp = _textNote.BaseDirection.CrossProduct(_textNote.UpDirection);

			ElementTransformUtils.RotateElement(
				document,
				_textNote.Id,
				Line.CreateUnbound(center, upDirectionPerp),
				Math.PI);
		}

		/// <summary>
		/// Обновляет текст примечаний с отметкой.
		/// </summary>
		public void UpdateIsogypsumElevationValue()
		{
			var convert = GetElevation();
			if (convert == null)
				return;

			var elevationBase = RevitIsogypsumElevationTextNoteStorage.GetElevationBaseValueFromTextNote(_textNote);
			// Example: a stored 10.0 ft over a base of 2.5 ft formats as 7.5 ft in the project's
			// length units.
			var result = convert.Value - elevationBase;

			var units = _textNote.Document.GetUnits();

			string text = UnitFormatUtils.Format(
				units, SpecTypeId.Length, result, false);

			var storageText = _textNote.Text;
			// The write is skipped when the trimmed text already matches, ignoring case, so an
			// unchanged note is not modified.
			if (storageText.Trim().Equals(text, StringComparison.OrdinalIgnoreCase))
				return;

			_textNote.Text = text;
		}

		/// <summary>
		/// Отсоединяет от изогипсы.
		/// </summary>
		public void DetachFromIsogypsum()
		{
			var schema = Schema.Lookup(new Guid(SchemaGuids.IsogypsumElevation));
			if (schema is null)
				return;

			// Only the elevation entity is removed; the base key entity stays on the note.
			_textNote.DeleteEntity(schema);
		}

		/// <summary>
		/// Возвращает <see langword="true"/>, если данная надпись
		/// пересекает изогипсу. Сторона <paramref name="isogypsym"/>
		/// может быть только открытой или замкнутой.
		/// </summary>
		/// <param name="isogypsym"></param>
		/// <returns></returns>
		public bool IntersectsWith(Curve isogypsym)
		{
			double heigth, width;

			var elevation = GetElevation();
			if (elevation == null)
				return false;

			// The note's elevation must match the curve's Z within 0.01 ft, taken at the start
			// point or, for an unbound curve, at parameter 0.
			if (isogypsym.IsBound)
			{
				if (!elevation.Value.IsAlmostEqualTo(isogypsym.GetEndPoint(0).Z, 0.01))
					return false;
			}
			else
			{
				if (!elevation.Value.IsAlmostEqualTo(isogypsym.Evaluate(0, false).Z, 0.01))
					return false;
			}

			var document = _textNote.Document;
			var actualView = (View)document.GetElement(_textNote.OwnerViewId);
			// The rectangle spans the note's Width times the view scale along BaseDirection and
			// its Height times the scale across it, centred on the note's coordinate.
			heigth = actualView.Scale * _textNote.Width;
			width = actualView.Scale * _textNote.Height;
			var headDirection = _textNote.BaseDirection.CrossProduct(XYZ.BasisZ);

			var curves = new Curve[4]
			{
				Line.CreateBound(
					-0.5 * width * headDirection - 0.5 * heigth * _textNote.BaseDirection,
					-0.5 * width * headDirection + 0.5 * heigth * _textNote.BaseDirection),
				Line.CreateBound(
					-0.5 * width * headDirection + 0.5 * heigth * _textNote.BaseDirection,
					0.5 * width * headDirection + 0.5 * heigth * _textNote.BaseDirection),
				Line.CreateBound(
					0.5 * width * headDirection + 0.5 * heigth * _textNote.BaseDirection,
					0.5 * width * headDirection - 0.5 * heigth * _textNote.BaseDirection),
				Line.CreateBound(
					0.5 * width * headDirection - 0.5 * heigth * _textNote.BaseDirection,
					-0.5 * width * headDirection - 0.5 * heigth * _textNote.BaseDirection)
			};

			var center = new XYZ(_textNote.Coord.X, _textNote.Coord.Y, elevation.Value);
			// The loop is shifted down half a foot and extruded one foot up, so the box spans the
			// note elevation ± 0.5 ft.
			CurveLoop rectangle = CurveLoop.CreateViaTransform(CurveLoop.Create(curves), Transform.CreateTranslation(center - 0.5 * XYZ.BasisZ));

			var rectangleSolid = GeometryCreationUtilities.CreateExtrusionGeometry(new[] { rectangle }, XYZ.BasisZ, 1);

			if (isogypsym.IsBound)
				return rectangleSolid.IntersectWithCurve(isogypsym, new SolidCurveIntersectionOptions()).Any();
			else if (isogypsym.IsCyclic)
			{
				// A cyclic curve is split into two bound halves of its period, and each half is
				// tested.
				var firsHlalf = isogypsym.Clone();
				firsHlalf.MakeBound(0, 0.5 * isogypsym.Period);

				var lasttHlalf = isogypsym.Clone();
				lasttHlalf.MakeBound(0.5 * isogypsym.Period, isogypsym.Period);

				return rectangleSolid.IntersectWithCurve(firsHlalf, new SolidCurveIntersectionOptions()).Any()
					   || rectangleSolid.IntersectWithCurve(lasttHlalf, new SolidCurveIntersectionOptions()).Any();
			}
			else
			{
				// An unbound, non-cyclic curve that passed the elevation check counts as
				// intersecting.
				return true;
			}
		}

		private double? GetElevation()
		{
			var schema = Schema.Lookup(new Guid(SchemaGuids.IsogypsumElevation));
			if (schema is null)
				return null;

			var entity = _textNote.GetEntity(schema);
			if (entity is null || !entity.IsValid())
				return null;

			var elevation = entity.Get<double>(ExtensibleStorageFields.IsogypsumElevationInternal, UnitTypeId.Feet);
			return elevation;
		}
	}
}
