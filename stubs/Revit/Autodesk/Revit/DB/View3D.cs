// Stand-in for the host (Revit API): a 3D view with its orientation and section box.
namespace Autodesk.Revit.DB
{
    public class View3D : View
    {
        private BoundingBoxXYZ _sectionBox = new BoundingBoxXYZ();

        public View3D()
        {
            ViewType = ViewType.ThreeD;
            AddParameter(new Parameter(new InternalDefinition("Section Box", BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP_ACTIVE), StorageType.Integer)).Set(0);
        }

        /// <summary>An isometric view, looking down from the south-east corner.</summary>
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            var view = document.AddElement(new View3D());
            view.SetOrientation(new ViewOrientation3D(XYZ.Zero, new XYZ(-1, 1, 2).Normalize(), new XYZ(-1, 1, -1).Normalize()));
            return view;
        }

        public ViewOrientation3D GetOrientation() => new ViewOrientation3D(Origin, UpDirection, ViewDirection.Negate());

        public BoundingBoxXYZ GetSectionBox() => _sectionBox;

        public bool IsLocked { get; set; }

        public bool IsPerspective { get; set; }

        public bool IsSectionBoxActive { get; set; }

        public PartsVisibility PartsVisibility { get; set; } = PartsVisibility.ShowPartsAndOriginal;

        public void SetOrientation(ViewOrientation3D newViewOrientation3D)
        {
            Origin = newViewOrientation3D.EyePosition;
            UpDirection = newViewOrientation3D.UpDirection;
            ViewDirection = newViewOrientation3D.ForwardDirection.Negate();
            RightDirection = UpDirection.CrossProduct(ViewDirection);
        }

        public void SetSectionBox(BoundingBoxXYZ boundingBoxXYZ) => _sectionBox = boundingBoxXYZ;
    }
}
