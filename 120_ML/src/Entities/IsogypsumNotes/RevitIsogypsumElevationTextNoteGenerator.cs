/*
 * Creates a text note type for the isogypsum height labels by duplicating the document's default
 * text note type. It then sets alignment, line, background, font, size, spacing and style
 * parameters on the copy. The notes generator falls back to this only when no existing type is
 * found.
 */
using Autodesk.Revit.DB;
using MLLoc;


namespace ML.Entities.IsogypsumNotes
{
    public class RevitIsogypsumElevationTextNoteGenerator : IIsogypsumElevationTextNoteGenerator {
        public RevitIsogypsumElevationTextNoteGenerator()
        {
        }
        /// <summary>
        /// Создает текстовый тип исходя из настроек для подписи большой высоты на плане.
        /// </summary>
        /// <param name="document">Активный документ.</param>
        /// <returns>Тип текстовой записи.</returns>
        public ElementId CreateTextNoteType(Document document) {
            var textNoteElementType = (TextNoteType)document.GetElement(
                document.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType));
            // Only the copy, named by ml.cm(), receives the settings below, so notes using the
            // default type keep their look. Length values such as text size and box spacing are
            // written as doubles in Revit's internal feet, and the integer settings are Revit's
            // own codes.
            var revitTextNoteType = textNoteElementType.Duplicate(ml.cm()) as TextNoteType;
            
            // Выравнивание по горизонтали
            revitTextNoteType
                .get_Parameter(BuiltInParameter.TEXT_ALIGN_HORZ)
                .Set(0);
            
            // Выравнивание по вертикали
            revitTextNoteType
                .get_Parameter(BuiltInParameter.TEXT_ALIGN_VERT)
                .Set(1);
            
            // Цвет фона
            revitTextNoteType
                .get_Parameter(BuiltInParameter.LINE_COLOR)
                .Set(0);

            // Толщина линии
            revitTextNoteType
                .get_Parameter(BuiltInParameter.TEXT_LINE_WEIGHT_PARAM)
                .Set(0);

            // Тип линии
            revitTextNoteType
                .get_Parameter(BuiltInParameter.TEXT_PEN_TYPE)
                .Set(0);
            
            // Прозрачность фона
            revitTextNoteType
                .get_Parameter(BuiltInParameter.TEXT_BACKGROUND)
                .Set(ElementId.InvalidElementId);
            
            // Шрифт текста
            revitTextNoteType
                .get_Parameter(BuiltInParameter.TEXT_FONT)
                .Set("Arial");
            
            // Размер текста
            revitTextNoteType
                .get_Parameter(BuiltInParameter.TEXT_SIZE)
                .Set(0.0082020833333661);
            
            // Ширина пробела
            revitTextNoteType
                .get_Parameter(BuiltInParameter.TEXT_BOX_TO_TEXT_SPACING)
                .Set(0.039370000000157);
            
            // Жирный текст
            revitTextNoteType
                .get_Parameter(BuiltInParameter.TEXT_STYLE_BOLD)
                .Set(0);

            // Курсив
            revitTextNoteType
                .get_Parameter(BuiltInParameter.TEXT_STYLE_ITALIC)
                .Set(0);

            // Подчеркнутый
            revitTextNoteType
                .get_Parameter(BuiltInParameter.TEXT_STYLE_UNDERLINE)
                .Set(0);

            // Показывать выноску
            revitTextNoteType
                .get_Parameter(BuiltInParameter.TEXT_LEADER_OFFSET_SHEET)
                .Set(1);

            // Regenerates so the changed type parameters take effect before the id is returned and
            // used for new notes.
            document.Regenerate();

            var textNoteTypeId = revitTextNoteType.Id;

            return textNoteTypeId;
        }
    }
}
