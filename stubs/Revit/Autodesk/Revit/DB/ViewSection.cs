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
        /// <summary>A detail view of the box: a section view of the detail family.</summary>
        public static ViewSection CreateDetail(Document document, ElementId viewFamilyTypeId, BoundingBoxXYZ sectionBox)
        {
            var view = CreateSection(document, viewFamilyTypeId, sectionBox);
            view.ViewType = ViewType.Detail;
            return view;
        }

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
