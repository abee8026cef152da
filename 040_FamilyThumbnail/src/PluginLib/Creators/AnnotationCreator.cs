/*
 * Creates text notes in a document set once through `ConfigureAnnoCreator`. The document and an
 * optional default `TextNoteOptions` are kept in static fields. `CreateText` falls back to the
 * active view of that document and to `DefaultText` when no view or options are given.
 */
using Autodesk.Revit.DB;
using MathNet.Numerics;
using View = Autodesk.Revit.DB.View;

// ReSharper disable HeuristicUnreachableCode

namespace PluginLib.Creators
{
    public static partial class AnnotationCreator
    {
        private static TextNoteOptions _defaultText;

        private static Document _doc;

        private static ElementId DefaultTextNoteTypeId { get; set; }

        /// <summary>
        /// Lazy fallback: passing null options to `ConfigureAnnoCreator` resets the field, so the
        /// next read builds a fresh value from `Default()`.
        /// </summary>
        public static TextNoteOptions DefaultText => _defaultText ?? (_defaultText = Default());

        /// <summary>
        /// A text note type without a width parameter counts as not equal.
        /// </summary>
        private static bool AlmostEqual(TextNoteType textNote, double width)
        {
            var widthpara = textNote.get_Parameter(BuiltInParameter.TEXT_WIDTH_PARAM);
            if (widthpara == null)
            {
                return false;
            }

            return widthpara.AsDouble().AlmostEqual(width);
        }

        public static void ConfigureAnnoCreator(Document doc, TextNoteOptions textNoteOpt = null)
        {
            _doc = doc;
            _defaultText = textNoteOpt;
        }

        /// <summary>
        /// With no view given this reads `_doc`, so `ConfigureAnnoCreator` must have run first; the
        /// text is converted with `ToString`, so null text throws.
        /// </summary>
        public static TextNote CreateText(this XYZ p, object text, TextNoteOptions opt = null, View view = null)
        {
            if (view == null)
            {
                view = _doc.ActiveView;
            }

            if (opt == null)
            {
                opt = DefaultText;
            }

            var targetText = TextNote.Create(view.Document, view.Id, p, text.ToString(), opt);
            return targetText;
        }
    }
}
