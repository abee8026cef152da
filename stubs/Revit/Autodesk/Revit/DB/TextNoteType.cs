// Stand-in for the host (Revit API): a type of text notes, held as an element type, with the parameters of its text (alignment, colour,
// background, font, size, spacing, style, leader offset); a duplicate takes their values.
namespace Autodesk.Revit.DB
{
    public class TextNoteType : ElementType
    {
        public TextNoteType()
        {
            Add(BuiltInParameter.LINE_COLOR, StorageType.Integer, 0);
            Add(BuiltInParameter.TEXT_ALIGN_HORZ, StorageType.Integer, 0);
            Add(BuiltInParameter.TEXT_ALIGN_VERT, StorageType.Integer, 0);
            Add(BuiltInParameter.TEXT_BACKGROUND, StorageType.ElementId, ElementId.InvalidElementId);
            Add(BuiltInParameter.TEXT_BOX_TO_TEXT_SPACING, StorageType.Double, 0.0);
            Add(BuiltInParameter.TEXT_FONT, StorageType.String, "Arial");
            Add(BuiltInParameter.TEXT_LEADER_OFFSET_SHEET, StorageType.Integer, 0);
            Add(BuiltInParameter.TEXT_LINE_WEIGHT_PARAM, StorageType.Integer, 1);
            Add(BuiltInParameter.TEXT_PEN_TYPE, StorageType.Integer, 0);
            Add(BuiltInParameter.TEXT_SIZE, StorageType.Double, 0.0078125);
            Add(BuiltInParameter.TEXT_STYLE_BOLD, StorageType.Integer, 0);
            Add(BuiltInParameter.TEXT_STYLE_ITALIC, StorageType.Integer, 0);
            Add(BuiltInParameter.TEXT_STYLE_UNDERLINE, StorageType.Integer, 0);
        }

        private void Add(BuiltInParameter builtInParameter, StorageType storageType, object value)
        {
            var parameter = AddParameter(new Parameter(new InternalDefinition(builtInParameter.ToString(), builtInParameter), storageType));
            Copy(value, parameter);
        }

        private static void Copy(object value, Parameter parameter)
        {
            switch (value)
            {
                case int i: parameter.Set(i); break;
                case double d: parameter.Set(d); break;
                case string s: parameter.Set(s); break;
                case ElementId id: parameter.Set(id); break;
            }
        }

        protected override void CopyTo(ElementType copy)
        {
            foreach (var parameter in GetOrderedParameters())
            {
                var target = copy.get_Parameter(((InternalDefinition)parameter.Definition).BuiltInParameter);
                switch (parameter.StorageType)
                {
                    case StorageType.Integer: target.Set(parameter.AsInteger()); break;
                    case StorageType.Double: target.Set(parameter.AsDouble()); break;
                    case StorageType.String: target.Set(parameter.AsString()); break;
                    case StorageType.ElementId: target.Set(parameter.AsElementId()); break;
                }
            }
        }
    }
}
