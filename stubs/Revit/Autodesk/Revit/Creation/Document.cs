// Stand-in for the host (Revit API): the creation methods of a document.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        private readonly Autodesk.Revit.DB.Document _document;

        internal Document(Autodesk.Revit.DB.Document document)
        {
            _document = document;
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
            ModelCurve modelCurve = curve is HermiteSpline ? new ModelHermiteSpline() : curve is Ellipse ? new ModelEllipse() : new ModelCurve();
            modelCurve.GeometryCurve = curve;
            modelCurve.SketchPlane = sketchPlane;
            modelCurve.Location = new LocationCurve(curve);
            return _document.AddElement(modelCurve);
        }
    }
}
