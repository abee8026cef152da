// Stand-in for the host (Revit API): the marker of elevation views in plan: four places (0 to 3) for views looking out from its origin, a quarter turn apart.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElevationMarker : Element
    {
        private readonly Dictionary<int, ElementId> _views = new Dictionary<int, ElementId>();

        /// <summary>An elevation view at the place, drawn from the plan view, with its clipping switches (off); place 0 looks along +Y, each next one a quarter turn further (counter-clockwise).</summary>
        public ViewSection CreateElevation(Document document, ElementId viewPlanId, int index)
        {
            if (!IsAvailableIndex(index))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The marker holds a view at index " + index + " already, or has no such place.");
            if (!(document.GetElement(viewPlanId) is ViewPlan))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The view is not a plan view.");
            var rotation = Transform.CreateRotation(XYZ.BasisZ, index * System.Math.PI / 2);
            var view = document.AddElement(new ViewSection
            {
                ViewType = ViewType.Elevation,
                Origin = Origin,
                ViewDirection = rotation.OfVector(XYZ.BasisY.Negate()),
                RightDirection = rotation.OfVector(XYZ.BasisX),
                UpDirection = XYZ.BasisZ,
                Scale = Scale,
                Name = "Elevation " + (document.Elements.Count() + 1),
                TypeId = GetTypeId()
            });
            view.AddParameter(new Parameter(new InternalDefinition("Far Clipping", BuiltInParameter.VIEWER_BOUND_ACTIVE_FAR), StorageType.Integer)).Set(0);
            view.AddParameter(new Parameter(new InternalDefinition("Near Clipping", BuiltInParameter.VIEWER_BOUND_ACTIVE_NEAR), StorageType.Integer)).Set(0);
            _views[index] = view.Id;
            return view;
        }

        public static ElevationMarker CreateElevationMarker(Document document, ElementId viewFamilyTypeId, XYZ origin, int initialViewScale)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType type) || type.ViewFamily != ViewFamily.Elevation)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not an elevation view type.");
            return document.AddElement(new ElevationMarker { TypeId = viewFamilyTypeId, Origin = origin, Scale = initialViewScale, Category = new Category(BuiltInCategory.OST_Elev) });
        }

        /// <summary>Whether the place can take a new view.</summary>
        public bool IsAvailableIndex(int index) => index >= 0 && index < 4 && !_views.ContainsKey(index);

        /// <summary>Stand-in only: where the marker stands.</summary>
        public XYZ Origin { get; private set; }

        /// <summary>Stand-in only: the scale of its views.</summary>
        public int Scale { get; private set; }
    }
}
