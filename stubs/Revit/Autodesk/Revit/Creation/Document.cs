// Stand-in for the host (Revit API): the creation methods of a document.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        private readonly Autodesk.Revit.DB.Document _document;

        internal Document(Autodesk.Revit.DB.Document document)
        {
            _document = document;
        }

        /// <summary>A curtain system of the type laid on the faces.</summary>
        public CurtainSystem NewCurtainSystem(FaceArray faces, CurtainSystemType curtainSystemType) =>
            _document.AddElement(new CurtainSystem { Faces = faces, TypeId = curtainSystemType.Id });

        /// <summary>A detail line in the view (of the Lines category), drawn on a sketch plane that the view owns; a curve that leaves the view's plane is refused.</summary>
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            var heights = geometryCurve.Tessellate().Select(p => p.DotProduct(view.ViewDirection)).ToList();
            if (heights.Max() - heights.Min() > 1e-9)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The curve does not lie in a plane parallel to the view.");
            var sketchPlane = SketchPlane.Create(_document, Plane.CreateByNormalAndOrigin(view.ViewDirection, view.Origin));
            sketchPlane.OwnerViewId = view.Id;
            DetailCurve detailCurve = geometryCurve is Line ? new DetailLine() : geometryCurve is Arc ? new DetailArc() : geometryCurve is Ellipse ? new DetailEllipse() : geometryCurve is NurbSpline ? new DetailNurbSpline() : new DetailCurve();
            detailCurve.Category = new Category(BuiltInCategory.OST_Lines);
            detailCurve.GeometryCurve = geometryCurve;
            detailCurve.Location = new LocationCurve(geometryCurve);
            detailCurve.OwnerViewId = view.Id;
            detailCurve.SketchPlane = sketchPlane;
            return _document.AddElement(detailCurve);
        }

        /// <summary>A linear dimension in the view along the line, measuring between the references.</summary>
        public Dimension NewDimension(View view, Line line, ReferenceArray references) =>
            _document.AddElement(new Dimension(view, line, references) { OwnerViewId = view?.Id ?? ElementId.InvalidElementId });

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            return _document.AddElement(new FamilyInstance
            {
                Location = new LocationPoint(location),
                Symbol = symbol,
                TypeId = symbol.Id,
                LevelId = level?.Id ?? ElementId.InvalidElementId,
                StructuralType = structuralType,
                Category = symbol.Category
            });
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) => NewFamilyInstance(location, symbol, null, structuralType);

        /// <summary>An instance drawn along the curve, on the level.</summary>
        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType) =>
            _document.AddElement(new FamilyInstance { Location = new LocationCurve(curve), Symbol = symbol, TypeId = symbol.Id, LevelId = level?.Id ?? ElementId.InvalidElementId, StructuralType = structuralType, Category = symbol.Category });

        /// <summary>An instance placed on the face at the point, its reference direction along the given one.</summary>
        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol) =>
            _document.AddElement(new FamilyInstance { Location = new LocationPoint(location), Symbol = symbol, TypeId = symbol.Id, Host = face.Reference?.ElementId == null ? null : _document.GetElement(face.Reference.ElementId), Category = symbol.Category });

        /// <summary>An instance placed at the point in the view (a view-specific family).</summary>
        public FamilyInstance NewFamilyInstance(XYZ origin, FamilySymbol symbol, View specView) =>
            _document.AddElement(new FamilyInstance { Location = new LocationPoint(origin), Symbol = symbol, TypeId = symbol.Id, OwnerViewId = specView.Id, Category = symbol.Category });

        /// <summary>An instance placed at the point in the host element.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType) =>
            _document.AddElement(new FamilyInstance { Location = new LocationPoint(location), Symbol = symbol, TypeId = symbol.Id, Host = host, LevelId = (host as Level)?.Id ?? host?.LevelId ?? ElementId.InvalidElementId, StructuralType = structuralType, Category = symbol.Category });

        /// <summary>A floor of the profile drawn on the level: its top at the level's elevation.</summary>
        public Floor NewFloor(CurveArray profile, FloorType floorType, Level level, bool structural) =>
            Floor.Create(_document, new List<CurveLoop> { OnLevel(profile, level) }, floorType.Id, level.Id);

        /// <summary>A roof of the footprint drawn on the level, flat, its top at the level's elevation plus its thickness; the footprint's model curves are not drawn.</summary>
        public FootPrintRoof NewFootPrintRoof(CurveArray footPrint, Level level, RoofType roofType, out ModelCurveArray footPrintToModelCurvesMapping)
        {
            footPrintToModelCurvesMapping = new ModelCurveArray();
            var roof = new FootPrintRoof { TypeId = roofType.Id, LevelId = level.Id };
            var thickness = roofType.GetCompoundStructure()?.GetWidth() ?? 1.0;
            roof.SetProfile(_document, new List<CurveLoop> { CurveLoop.CreateViaTransform(OnLevel(footPrint, level), Transform.CreateTranslation(XYZ.BasisZ * thickness)) }, thickness > 0 ? thickness : 1.0);
            return roof;
        }

        /// <summary>A foundation slab is drawn as a floor of its type.</summary>
        public Floor NewFoundationSlab(CurveArray profile, FloorType floorType, Level level, bool structural, XYZ normal) =>
            NewFloor(profile, floorType, level, structural);

        /// <summary>A group of the elements, of a new group type.</summary>
        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            var groupType = _document.AddElement(new GroupType { Name = "Group " + (_document.Elements.OfType<GroupType>().Count() + 1) });
            var group = _document.AddElement(new Group { TypeId = groupType.Id });
            foreach (var id in elementIds)
                group.MemberIds.Add(id);
            return group;
        }

        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            ModelCurve modelCurve = curve is Line ? new ModelLine() : curve is Arc ? new ModelArc() : curve is Ellipse ? new ModelEllipse() : curve is HermiteSpline ? new ModelHermiteSpline() : curve is NurbSpline ? new ModelNurbSpline() : new ModelCurve();
            modelCurve.Category = new Category(BuiltInCategory.OST_Lines);
            modelCurve.GeometryCurve = curve;
            modelCurve.Location = new LocationCurve(curve);
            modelCurve.SketchPlane = sketchPlane;
            modelCurve.Category = new Category(BuiltInCategory.OST_Lines);
            return _document.AddElement(modelCurve);
        }

        /// <summary>A spot elevation in the view on the reference, with its leader's origin, bend and end and the point it measures.</summary>
        public SpotDimension NewSpotElevation(View view, Reference reference, XYZ origin, XYZ bend, XYZ end, XYZ refPt, bool hasLeader)
        {
            var spot = new SpotDimension { OwnerViewId = view.Id, Location = new LocationPoint(origin), Category = new Category(BuiltInCategory.OST_SpotElevations) };
            spot.References.Append(reference);
            return _document.AddElement(spot);
        }

        /// <summary>A reference plane in the view, in its category, named as the host names a new one.</summary>
        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView) =>
            _document.AddElement(new ReferencePlane { BubbleEnd = bubbleEnd, FreeEnd = freeEnd, Category = new Category(BuiltInCategory.OST_CLines), Name = "Reference Plane", OwnerViewId = pView?.Id ?? ElementId.InvalidElementId });

        /// <summary>An opening cut through the host by the profile, sketched on a level plane.</summary>
        public Opening NewOpening(Element hostElement, CurveArray profile, bool bPerpendicularFace) =>
            Opening.Create(_document, hostElement, profile.ToList(), XYZ.BasisZ);

        /// <summary>The profile as one loop, moved to the level's elevation.</summary>
        private static CurveLoop OnLevel(CurveArray profile, Level level)
        {
            var loop = CurveLoop.Create(profile.Cast<Curve>().ToList());
            return CurveLoop.CreateViaTransform(loop, Transform.CreateTranslation(XYZ.BasisZ * (level.ProjectElevation - loop.First().GetEndPoint(0).Z)));
        }
    }
}
