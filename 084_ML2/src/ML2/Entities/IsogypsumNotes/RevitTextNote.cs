/*
 * Wraps one elevation TextNote to flip it, refresh its text from stored data, remove its curve
 * link, and test whether a curve passes through its footprint. The elevation is read from the same
 * schema id that the storage class uses for note data. Once that entity is deleted, text refresh
 * does nothing and intersection tests return false.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ML2.Common;
using ML2.Utils.Extensions;

namespace ML2.Entities.IsogypsumNotes;

/// <summary>
/// Abstraction on Revit TextNote
/// </summary>
public class RevitTextNote
{
    private readonly TextNote _textNote;

    public RevitTextNote(TextNote textNote)
    {
        _textNote = textNote;
    }

    /// <summary>
    /// Id of text note
    /// </summary>
    public ElementId Id => _textNote.Id;

    /// <summary>
    /// Get up direction for the text note
    /// </summary>
    public XYZ UpDirection => _textNote.UpDirection;

    /// <summary>
    /// Rotate text note by half a turn around the center of its bounding box
    /// </summary>
    public void Rotate()
    {
        // Rotates a half turn around the centre of the note's bounding box in its owner view,
        // about the axis normal to the text plane, so the note flips in place. Without a bounding
        // box it does nothing.
        var doc = _textNote.Document;

        var view = (View)doc.GetElement(_textNote.OwnerViewId);

        var box = _textNote.get_BoundingBox(view);

        if (box == null) return;
        
        var rotateAroundPoint = 0.5 * (box.Min + box.Max);
        var axis = _textNote.BaseDirection.CrossProduct(_textNote.UpDirection);

        Autodesk.Revit.DB.ElementTransformUtils.RotateElement(doc, _textNote.Id, Line.CreateUnbound(rotateAroundPoint, axis), System.Math.PI);
    }

    /// <summary>
    /// Обновить значение абсолютной отметки области согласно текущим Base данным для проекта Revit
    /// </summary>
    public void UpdateIsogypsumElevationValue()
    {
        // Text is rewritten only when the formatted value differs from the current text, ignoring
        // surrounding spaces and case. For example, stored 12.5 with a base of 2.5 gives 10 ft.
        var elevation = GetElevation();

        if (!elevation.HasValue) return;

        var basicLevelElevationValue = RevitIsogypsumElevationTextNoteStorage.GetElevationBaseValueFromTextNote(this._textNote);

        var zRelativeToLevel = elevation.Value - basicLevelElevationValue;

        var format =
            UnitFormatUtils.Format(this._textNote.Document.GetUnits(), SpecTypeId.Length, zRelativeToLevel, false);

        if (_textNote.Text.Trim().Equals(format, System.StringComparison.OrdinalIgnoreCase)) return;

        _textNote.Text = format;
    }

    /// <summary>
    /// Detach linked isogypsum from text note (for removing link to isogypsum on updated isogypsums)
    /// </summary>
    public void DetachFromIsogypsum()
    {
        // Removes only the Elevation/IsogypsumId entity; any ElevationBaseId entity stays on the
        // note.
        var schema = Schema.Lookup(new System.Guid(AppResources.em()));
        if (schema == null) return;

        _textNote.DeleteEntity(schema);
    }

    /// <summary>
    /// Check if two objects intersects
    /// </summary>
    /// <param name="isogypsym">Other object to check intersection</param>
    /// <returns>True if objects are intersects</returns>
    public bool IntersectsWith(Curve isogypsym)
    {
        // First the stored elevation must match the curve's Z within 0.01 ft. The curve's Z is
        // taken at the start point when bound, or at parameter 0 when unbound.
        if (!GetElevation().HasValue) return false;

        if (isogypsym.IsBound)
        {
            if (!DoubleExtensions.IsAlmostEqualTo(GetElevation().Value, isogypsym.GetEndPoint(0).Z, 0.01))
            {
                return false;
            }
        }
        else
        {
            if (!DoubleExtensions.IsAlmostEqualTo(GetElevation().Value, isogypsym.Evaluate(0, false).Z, 0.01))
            {
                return false;
            }
        }

        var doc = _textNote.Document;
        var view = (View)doc.GetElement(_textNote.OwnerViewId);

        // Width and height are multiplied by the view scale; for example, scale 100 and width 0.05
        // give 5 ft.
        var scaleFactor = view.Scale;

        var width = scaleFactor * _textNote.Width;
        var height = scaleFactor * _textNote.Height;

        // This horizontal direction is perpendicular to the text run and carries the height of the
        // rectangle.
        var normalDirection = _textNote.BaseDirection.CrossProduct(XYZ.BasisZ);

        // Four edges form a closed rectangle centred on the origin, with the width along the base
        // direction and the height along the normal.
        var lines = new Curve[]
        {
            Line.CreateBound(-0.5 * height * normalDirection - 0.5 * width * _textNote.BaseDirection,
                -0.5 * height * normalDirection + 0.5 * width * _textNote.BaseDirection),

            Line.CreateBound(-0.5 * height * normalDirection + 0.5 * width * _textNote.BaseDirection,
                0.5 * height * normalDirection + 0.5 * width * _textNote.BaseDirection),

            Line.CreateBound(0.5 * height * normalDirection + 0.5 * width * _textNote.BaseDirection,
                0.5 * height * normalDirection - 0.5 * width * _textNote.BaseDirection),

            Line.CreateBound(0.5 * height * normalDirection - 0.5 * width * _textNote.BaseDirection,
                -0.5 * height * normalDirection - 0.5 * width * _textNote.BaseDirection),
        };

        var xyz = new XYZ(_textNote.Coord.X, _textNote.Coord.Y, GetElevation().Value);

        // The rectangle is moved to the note's Coord at the stored elevation less 0.5 ft. The 1 ft
        // extrusion then spans the elevation ±0.5; for example, elevation 10 spans 9.5 to 10.5.
        var rect = CurveLoop.CreateViaTransform(CurveLoop.Create(lines),
            Transform.CreateTranslation(xyz - 0.5 * XYZ.BasisZ));
       
        var solid = GeometryCreationUtilities.CreateExtrusionGeometry(new[] { rect }, XYZ.BasisZ, 1);

        if (isogypsym.IsBound)
        {
            return solid
                .IntersectWithCurve(isogypsym, new SolidCurveIntersectionOptions())
                .Any();
        }
        
        // An unbound cyclic curve is tested as two bound halves of one period.
        if (isogypsym.IsCyclic)
        {
            var firstPart = isogypsym.Clone();
            firstPart.MakeBound(0, 0.5 * isogypsym.Period);

            var secondPart = isogypsym.Clone();
            secondPart.MakeBound(0.5 * isogypsym.Period, isogypsym.Period);

            return solid.IntersectWithCurve(firstPart, new SolidCurveIntersectionOptions()).Any() ||
                   solid.IntersectWithCurve(secondPart, new SolidCurveIntersectionOptions()).Any();
        }
        
        // An unbound, non-cyclic curve counts as intersecting once its elevation matches.
        return true;
    }

    /// <summary>
    /// Returns null when the schema is unknown or the note has no valid entity of it, so callers
    /// can tell "no data" apart from an elevation of 0.
    /// </summary>
    private double? GetElevation()
    {
        var schema = Schema.Lookup(new System.Guid(AppResources.em()));
        if (schema == null) return null;

        var elevationEntity = _textNote.GetEntity(schema);
        if (elevationEntity == null || !elevationEntity.IsValid()) return null;

        return elevationEntity.Get<double>("Elevation", UnitTypeId.Feet);
    }
}
