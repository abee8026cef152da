/*
 * Contract for looking up a text note type in a document.
 */
using Autodesk.Revit.DB;
namespace ML.Entities.IsogypsumNotes;
    
public interface IIsogypsumElevationTextNotesCollector
{
    ElementId FindTextNoteType(Document document);
}
