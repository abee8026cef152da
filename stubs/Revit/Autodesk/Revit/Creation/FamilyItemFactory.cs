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

        private Sketch NewSketch(SketchPlane sketchPlane, CurveArrArray profile)
        {
            var sketch = _familyDocument.AddElement(new Sketch { SketchPlane = sketchPlane });
            if (profile != null)
                sketch.Profile.AddRange(profile);
            return sketch;
        }

        private static CurveArrArray Loops(params CurveArray[] loops)
        {
            var result = new CurveArrArray();
            foreach (var loop in loops)
                if (loop != null) result.Append(loop);
            return result;
        }

        public Blend NewBlend(bool isSolid, CurveArray topProfile, CurveArray baseProfile, SketchPlane sketchPlane) =>
            _familyDocument.AddElement(new Blend
            {
                IsSolid = isSolid,
                BottomSketch = NewSketch(sketchPlane, Loops(baseProfile)),
                TopSketch = NewSketch(sketchPlane, Loops(topProfile)),
                BottomProfile = Loops(baseProfile),
                TopProfile = Loops(topProfile)
            });

        public Extrusion NewExtrusion(bool isSolid, CurveArrArray profile, SketchPlane sketchPlane, double end) =>
            _familyDocument.AddElement(new Extrusion { IsSolid = isSolid, Sketch = NewSketch(sketchPlane, profile), StartOffset = 0, EndOffset = end });

        public Revolution NewRevolution(bool isSolid, CurveArrArray profile, SketchPlane sketchPlane, Line axis, double startAngle, double endAngle) =>
            _familyDocument.AddElement(new Revolution
            {
                IsSolid = isSolid,
                Sketch = NewSketch(sketchPlane, profile),
                Axis = _familyDocument.AddElement(new ModelCurve { GeometryCurve = axis, SketchPlane = sketchPlane }),
                StartAngle = startAngle,
                EndAngle = endAngle
            });

        public Sweep NewSweep(bool isSolid, CurveArray path, SketchPlane pathPlane, SweepProfile profile, int profileLocationCurveIndex, ProfilePlaneLocation profilePlaneLocation) =>
            _familyDocument.AddElement(new Sweep
            {
                IsSolid = isSolid,
                PathSketch = NewSketch(pathPlane, Loops(path)),
                ProfileSketch = NewSketch(pathPlane, (profile as CurveLoopsProfile)?.Profile)
            });

        public SweptBlend NewSweptBlend(bool isSolid, Curve path, SketchPlane pathPlane, SweepProfile bottomProfile, SweepProfile topProfile)
        {
            var pathCurves = new CurveArray();
            pathCurves.Append(path);
            return _familyDocument.AddElement(new SweptBlend
            {
                IsSolid = isSolid,
                PathSketch = NewSketch(pathPlane, Loops(pathCurves)),
                BottomSketch = NewSketch(pathPlane, (bottomProfile as CurveLoopsProfile)?.Profile),
                TopSketch = NewSketch(pathPlane, (topProfile as CurveLoopsProfile)?.Profile),
                BottomProfile = (bottomProfile as CurveLoopsProfile)?.Profile ?? new CurveArrArray(),
                TopProfile = (topProfile as CurveLoopsProfile)?.Profile ?? new CurveArrArray()
            });
        }

        /// <summary>A reference point at the position.</summary>
        public ReferencePoint NewReferencePoint(XYZ position) =>
            _familyDocument.AddElement(new ReferencePoint { Position = position });

        /// <summary>A curve through the points: a line through two, a spline through more.</summary>
        public CurveByPoints NewCurveByPoints(ReferencePointArray points)
        {
            if (points == null || points.Count < 2)
                throw new Autodesk.Revit.Exceptions.ArgumentException("A curve by points needs at least two points.");
            var positions = points.ConvertAll(p => p.Position);
            Curve curve = positions.Count == 2 ? (Curve)Line.CreateBound(positions[0], positions[1]) : HermiteSpline.Create(positions, false);
            return _familyDocument.AddElement(new CurveByPoints { GeometryCurve = curve });
        }

        /// <summary>A loft form through the profiles (its geometry is not computed).</summary>
        public LoftForm NewLoftForm(bool isSolid, ReferenceArrayArray profiles) =>
            _familyDocument.AddElement(new LoftForm { IsSolid = isSolid, Profiles = profiles });
    }
}
