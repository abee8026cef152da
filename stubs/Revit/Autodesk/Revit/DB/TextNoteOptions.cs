// Stand-in for the host (Revit API): how a text note is made.
namespace Autodesk.Revit.DB
{
    public class TextNoteOptions
    {
        public TextNoteOptions() { }

        public TextNoteOptions(ElementId typeId)
        {
            TypeId = typeId;
        }

        public HorizontalTextAlignment HorizontalAlignment { get; set; } = HorizontalTextAlignment.Left;

        public bool KeepRotatedTextReadable { get; set; }

        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;

        public VerticalTextAlignment VerticalAlignment { get; set; } = VerticalTextAlignment.Top;
    }
}
