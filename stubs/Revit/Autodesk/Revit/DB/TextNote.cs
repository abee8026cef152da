// Stand-in for the host (Revit API): a text note in a view (in the text notes category), held as an element at its point; turning it (about the view's normal) turns its
// text directions; its box on the sheet is as high as its type's text size and as wide as its characters.
using System;

namespace Autodesk.Revit.DB
{
    public class TextNote : TextElement
    {
        public TextNote()
        {
            Location = new LocationPoint(XYZ.Zero);
        }

        /// <summary>The text's direction: the view's right direction, turned as the note was turned.</summary>
        public XYZ BaseDirection => new XYZ(Math.Cos(Rotation), Math.Sin(Rotation), 0);

        public XYZ Coord => ((LocationPoint)Location).Point;

        /// <summary>A note of the given type; its width on the sheet follows from its text (the given width is not kept).</summary>
        public static TextNote Create(Document document, ElementId viewId, XYZ position, double width, string text, ElementId typeId) =>
            document.AddElement(new TextNote
            {
                Category = new Category(BuiltInCategory.OST_TextNotes),
                Location = new LocationPoint(position),
                Text = text,
                TypeId = typeId,
                OwnerViewId = viewId
            });

        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, TextNoteOptions options) =>
            document.AddElement(new TextNote
            {
                Category = new Category(BuiltInCategory.OST_TextNotes),
                Location = new LocationPoint(position),
                Text = text,
                TypeId = options.TypeId,
                OwnerViewId = viewId,
                HorizontalAlignment = options.HorizontalAlignment,
                KeepRotatedTextReadable = options.KeepRotatedTextReadable,
                VerticalAlignment = options.VerticalAlignment
            });

        /// <summary>The height of the text on the sheet: the type's text size (3/32 inch without one).</summary>
        public double Height => TextNoteType?.get_Parameter(BuiltInParameter.TEXT_SIZE)?.AsDouble() ?? 0.0078125;

        public HorizontalTextAlignment HorizontalAlignment { get; set; } = HorizontalTextAlignment.Left;

        public bool KeepRotatedTextReadable { get; set; }

        private double Rotation => ((LocationPoint)Location).Rotation;

        public string Text { get; set; }

        public TextNoteType TextNoteType => Document?.GetElement(TypeId) as TextNoteType;

        /// <summary>The text's up direction, square to its direction in the view's plane.</summary>
        public XYZ UpDirection => new XYZ(-Math.Sin(Rotation), Math.Cos(Rotation), 0);

        public VerticalTextAlignment VerticalAlignment { get; set; } = VerticalTextAlignment.Top;

        /// <summary>The width of the text on the sheet: its characters, each as wide as the text is high.</summary>
        public double Width => (Text?.Length ?? 0) * Height;
    }
}
