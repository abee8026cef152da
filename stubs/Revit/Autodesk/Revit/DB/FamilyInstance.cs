// Stand-in for the host (Revit API): an instance of a family type, held as an element, standing on its host if it has one.
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class FamilyInstance : Instance
    {
        /// <summary>Stand-in only: the adaptive point elements of the instance.</summary>
        internal System.Collections.Generic.List<ReferencePoint> AdaptivePoints { get; } = new System.Collections.Generic.List<ReferencePoint>();

        /// <summary>The instance's placement points, named after its adaptive points.</summary>
        public System.Collections.Generic.IList<FamilyPointPlacementReference> GetFamilyPointPlacementReferences() =>
            AdaptivePoints.ConvertAll(p => new FamilyPointPlacementReference(p.Name, p.Position));

        public Element Host { get; set; }

        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;

        public StructuralType StructuralType { get; set; }

        public FamilySymbol Symbol { get; set; }

        /// <summary>The direction the instance faces: the family's Y axis turned by its point's rotation about Z.</summary>
        public XYZ FacingOrientation
        {
            get
            {
                var angle = (Location as LocationPoint)?.Rotation ?? 0;
                return new XYZ(-System.Math.Sin(angle), System.Math.Cos(angle), 0);
            }
        }
    }
}
