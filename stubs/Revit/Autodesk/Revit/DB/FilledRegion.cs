// Stand-in for the host (Revit API): a filled region (a detail item): closed boundary loops drawn in one view with a filled region type, and its comments.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilledRegion : Element
    {
        private List<CurveLoop> _boundaries = new List<CurveLoop>();

        public static FilledRegion Create(Document document, ElementId typeId, ElementId viewId, IList<CurveLoop> boundaries)
        {
            if (!document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            if (!(document.GetElement(typeId) is FilledRegionType))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not a filled region type.");
            if (!(document.GetElement(viewId) is View))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The view is not a view of the document.");
            if (boundaries == null || boundaries.Count == 0 || boundaries.Any(loop => loop == null || loop.IsOpen()))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The boundaries are not closed loops.");
            var region = new FilledRegion { TypeId = typeId, OwnerViewId = viewId, Category = new Category(BuiltInCategory.OST_DetailComponents) };
            region.AddParameter(new Parameter(new InternalDefinition("Comments", BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS), StorageType.String));
            region._boundaries = boundaries.ToList();
            return document.AddElement(region);
        }

        public IList<CurveLoop> GetBoundaries() => _boundaries.ToList();

        /// <summary>Stand-in only: the line style the region's boundary is drawn with.</summary>
        public ElementId LineStyleId { get; private set; } = ElementId.InvalidElementId;

        public void SetLineStyleId(ElementId lineStyleId) => LineStyleId = lineStyleId;
    }
}
