// Stand-in for the host (Revit API): a text note in a view, held as an element.
namespace Autodesk.Revit.DB
{
    public class TextNote : Element
    {
        public XYZ Coord { get; private set; }

        /// <summary>A note of the given type; the stand-in keeps no width.</summary>
        public static TextNote Create(Document document, ElementId viewId, XYZ position, double width, string text, ElementId typeId) =>
            document.AddElement(new TextNote { Coord = position, Text = text, TypeId = typeId, OwnerViewId = viewId });

        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, TextNoteOptions options) =>
            document.AddElement(new TextNote { Coord = position, Text = text, TypeId = options.TypeId, OwnerViewId = viewId });

        public ElementId OwnerViewId { get; private set; }

        public string Text { get; set; }
    }
}
