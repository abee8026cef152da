using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Entities
{
    /// <summary>
    /// The temporary preview views that the manager creates in the document (the family's 3D and
    /// 2D views and the groups' 3D view); an id stays invalid until its view is made.
    /// </summary>
    public class EnvTempViews
    {
        public ElementId View3DFamilyId { get; set; } = ElementId.InvalidElementId;
        public ElementId View2DFamilyId { get; set; } = ElementId.InvalidElementId;
        public ElementId View3DGroupsId { get; set; } = ElementId.InvalidElementId;
    }
}
