// Stand-in for the host (Revit API): a section view.
namespace Autodesk.Revit.DB
{
    public class ViewSection : View
    {
        public ViewSection()
        {
            ViewType = ViewType.Section;
        }

        /// <summary>A section view of the box: it looks along the box's Z axis from its origin, cropped to the box.</summary>
        public static ViewSection CreateSection(Document document, ElementId viewFamilyTypeId, BoundingBoxXYZ sectionBox)
        {
            var transform = sectionBox.Transform ?? Transform.Identity;
            return document.AddElement(new ViewSection
            {
                CropBox = sectionBox,
                Origin = transform.Origin,
                RightDirection = transform.BasisX,
                UpDirection = transform.BasisY,
                ViewDirection = transform.BasisZ.Negate()
            });
        }
    }
}
