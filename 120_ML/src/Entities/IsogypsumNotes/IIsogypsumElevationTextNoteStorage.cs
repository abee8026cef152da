using System;

using Autodesk.Revit.DB;
namespace ML.Entities.IsogypsumNotes;
    
public interface IIsogypsumElevationTextNoteStorage
{
    // Set Data
    void SetData(TextNote elevationNote, ModelCurve isogypsum, string elevationBaseId);
    void SetData(TextNote elevationNote, ModelCurve isogypsum);

    // Get Data
    string GetText(Element elevationNote);
    Guid GetTextNoteIsogypsumIdentity(Element elevationNote);
    /// <summary>
    /// One identity is read from a note and the other from the curve; both are Guids, so they can
    /// be compared.
    /// </summary>
    Guid GetIsogypsumIdentity(Element isogypsum);

    Guid UpdateIdentity(ModelCurve isogypsum);

    /// <summary>
    /// The note is hidden in the view it stands in.
    /// </summary>
    bool IsHided(TextNote elevationNote);

    /// <summary>
    /// The note stands on the contour (see <see cref="RevitTextNote.IntersectsWith"/>).
    /// </summary>
    bool BelongsToIsogypsum(RevitTextNote elevationNote, RevitModelCurve isogypsum);
}
