// Stand-in for the host (Revit API): a type of elements (a family type, a wall type, ...).
namespace Autodesk.Revit.DB
{
    public class ElementType : Element
    {
        public string FamilyName { get; set; } = string.Empty;

        /// <summary>The host renders previews; this stand-in renders none, so a type has no preview image.</summary>
        public System.Drawing.Bitmap GetPreviewImage(System.Drawing.Size size) => null;
    }
}
