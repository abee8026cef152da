/*
 * Keeps a shared document and optional default text-note options in static fields, which each
 * configuration call replaces.
 */
using Autodesk.Revit.DB;

namespace PluginLib.Creators
{
    public static class AnnotationCreator
    {
        private static TextNoteOptions _defaultText;
        private static ElementId TextStyle { get; set; }
        private static Document _doc;

        public static void ConfigureAnnoCreator(Document doc, TextNoteOptions textNoteOpt = null)
        {
            _doc = doc;
            _defaultText = textNoteOpt;
        }
    }
}
