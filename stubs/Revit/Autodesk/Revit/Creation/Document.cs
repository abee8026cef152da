// Stand-in for the host (Revit API): the factory of a document: it puts new model lines and family instances into it.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        private readonly Autodesk.Revit.DB.Document _document;

        public Document(Autodesk.Revit.DB.Document document)
        {
            _document = document;
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) =>
            _document.AddElement(new FamilyInstance { Symbol = symbol, TypeId = symbol?.Id, Name = symbol?.Name ?? string.Empty, Category = symbol?.Category, Location = new LocationPoint(location) });

        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            ModelCurve modelCurve = curve is HermiteSpline ? new ModelHermiteSpline() : curve is Ellipse ? new ModelEllipse() : new ModelCurve();
            modelCurve.GeometryCurve = curve;
            modelCurve.SketchPlane = sketchPlane;
            modelCurve.Location = new LocationCurve(curve);
            return _document.AddElement(modelCurve);
        }
    }
}
