/*
 * Creates a text note type for elevation notes by duplicating the document's default text note
 * type under a fixed name, then sets its color, pen, background, frame, leader, font, size, tab
 * size and style parameters and returns the new type's id.
 */
using Autodesk.Revit.DB;

namespace ML.Entities.IsogypsumNotes;

/// <inheritdoc/>
public class RevitIsogypsumElevationTextNoteGenerator : IIsogypsumElevationTextNoteGenerator
{
    /// <inheritdoc/>
    public ElementId CreateTextNoteType(Document document)
    {
        var textNoteType = (TextNoteType)document.GetElement(document
            .GetDefaultElementTypeId(ElementTypeGroup.TextNoteType));
        // Duplicate throws when the name is already taken by a type, so the notes generator calls
        // this only after its collector finds no type.
        var newTextNoteType = textNoteType.Duplicate(l.fs()) as TextNoteType;

        newTextNoteType.get_Parameter(BuiltInParameter.LINE_COLOR).Set(0);
        newTextNoteType.get_Parameter(BuiltInParameter.LINE_PEN).Set(1);        
        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_BACKGROUND).Set(0);
        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_BOX_VISIBILITY).Set(0);
        newTextNoteType.get_Parameter(BuiltInParameter.LEADER_OFFSET_SHEET).Set(0);
        newTextNoteType.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD).Set(ElementId.InvalidElementId);
        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_FONT).Set(v.hh(-206040043));
        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(0.0082020833333661);
        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_TAB_SIZE).Set(0.039370000000157);
        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_STYLE_BOLD).Set(0);
        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_STYLE_ITALIC).Set(0);
        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_STYLE_UNDERLINE).Set(0);
        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).Set(1);
        
        // Regenerates so the new type's settings are in effect before notes are created with it.
        document.Regenerate();
    
        return newTextNoteType.Id;
    }
}
