using Autodesk.Revit.DB;

namespace PluginLib.Creators
{
    public static partial class AnnotationCreator
    {
        /// <summary>
        /// Text of the document's default text type.
        /// </summary>
        private static TextNoteOptions Default()
        {
            DefaultTextNoteTypeId = _doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
            return new TextNoteOptions { TypeId = DefaultTextNoteTypeId };
        }
    }
}
