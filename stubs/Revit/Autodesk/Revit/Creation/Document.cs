// Stand-in for the host (Revit API): the creation methods of a document.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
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

        /// <summary>A detail line in the view, drawn on a sketch plane that the view owns.</summary>
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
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

        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            ModelCurve modelCurve = curve is Line ? new ModelLine() : curve is Arc ? new ModelArc() : curve is Ellipse ? new ModelEllipse() : curve is HermiteSpline ? new ModelHermiteSpline() : curve is NurbSpline ? new ModelNurbSpline() : new ModelCurve();
            modelCurve.Category = new Category(BuiltInCategory.OST_Lines);
            modelCurve.GeometryCurve = curve;
            modelCurve.Location = new LocationCurve(curve);
            modelCurve.SketchPlane = sketchPlane;
            return _document.AddElement(modelCurve);
        }

        /// <summary>A reference plane in the view, in its category, named as the host names a new one.</summary>
        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView) =>
            _document.AddElement(new ReferencePlane { BubbleEnd = bubbleEnd, FreeEnd = freeEnd, Category = new Category(BuiltInCategory.OST_CLines), Name = "Reference Plane", OwnerViewId = pView?.Id ?? ElementId.InvalidElementId });

        /// <summary>An opening cut through the host by the profile, sketched on a level plane.</summary>
        public Opening NewOpening(Element hostElement, CurveArray profile, bool bPerpendicularFace) =>
            Opening.Create(_document, hostElement, profile.ToList(), XYZ.BasisZ);
    }
}
