// Stand-in for the host (Revit API): the creation methods of a family document.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class FamilyItemFactory : Document
    {
        private readonly Autodesk.Revit.DB.Document _familyDocument;

        internal FamilyItemFactory(Autodesk.Revit.DB.Document document) : base(document)
        {
            _familyDocument = document;
        }

        /// <summary>Locks the two references together: a dimension between them that holds them aligned.</summary>
        public Dimension NewAlignment(View view, Reference reference1, Reference reference2)
        {
            var references = new ReferenceArray();
            references.Append(reference1);
            references.Append(reference2);
            return _familyDocument.AddElement(new Dimension(view, null, references) { OwnerViewId = view?.Id ?? ElementId.InvalidElementId });
        }

        /// <summary>A detail curve in the view for each curve of the array.</summary>
        public DetailCurveArray NewDetailCurveArray(View view, CurveArray curves)
        {
            var result = new DetailCurveArray();
            foreach (Curve curve in curves)
                result.Append(NewDetailCurve(view, curve));
            return result;
        }
        public SymbolicCurve NewSymbolicCurve(Curve curve, SketchPlane sketchPlane) =>
            _familyDocument.AddElement(new SymbolicCurve { Location = new LocationCurve(curve), SketchPlane = sketchPlane });

        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView) =>
            _familyDocument.AddElement(new ReferencePlane { BubbleEnd = bubbleEnd, FreeEnd = freeEnd, CutVector = cutVec });
    }
}
