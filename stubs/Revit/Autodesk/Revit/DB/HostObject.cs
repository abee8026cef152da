// Stand-in for the host (Revit API): an element that hosts others (walls, floors, toposolids).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class HostObject : Element
    {
        private SlabShapeEditor _slabShapeEditor;

        /// <summary>The level elevation plus the height above the level (when the element has that parameter).</summary>
        internal double BaseElevation => ((Document?.GetElement(LevelId) as Level)?.ProjectElevation ?? 0) + (get_Parameter(BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM)?.AsDouble() ?? 0);

        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts) =>
            GetDependentElements(null).Where(id => !(Document.GetElement(id) is Sketch || Document.GetElement(id) is SketchPlane || Document.GetElement(id) is CurveElement)).ToList();

        /// <summary>Stand-in only: moves the sketch and the solid with the element, as the host does.</summary>
        internal void MoveShape(XYZ translation)
        {
            var move = Transform.CreateTranslation(translation);
            if (Document?.GetElement(SketchIdOfHost) is Sketch sketch)
            {
                var moved = sketch.Profile.Select(a => { var m = new CurveArray(); foreach (Curve c in a) m.Append(c.CreateTransformed(move)); return m; }).ToList();
                sketch.Profile.Clear();
                sketch.Profile.AddRange(moved);
            }
            for (int i = 0; i < Geometry.Count; i++)
                if (Geometry[i] is Solid solid)
                    Geometry[i] = SolidUtils.CreateTransformed(solid, move);
            ResetGeometry();
        }

        internal SlabShapeEditor GetSlabShapeEditorOfHost() => _slabShapeEditor ??= new SlabShapeEditor(this);

        /// <summary>The corners of the sketch's loops.</summary>
        internal IList<XYZ> ProfilePoints() => (Document?.GetElement(SketchIdOfHost) as Sketch)?.Profile.Cast<CurveArray>().SelectMany(a => a.Cast<Curve>()).Select(c => c.GetEndPoint(0)).ToList() ?? new List<XYZ>();

        internal ElementId SketchIdOfHost { get; set; } = ElementId.InvalidElementId;

        /// <summary>Stand-in only: builds the sketch and the flat slab solid of the given loops, as the host does when it creates a floor or toposolid.</summary>
        internal void SetProfile(Document document, IList<CurveLoop> loops, double thickness)
        {
            document.AddElement(this);
            var sketch = document.AddElement(new Sketch { DependsOnId = Id });
            foreach (var loop in loops)
            {
                var array = new CurveArray();
                foreach (var curve in loop)
                    array.Append(curve);
                sketch.Profile.Append(array);
            }
            var plane = loops.FirstOrDefault()?.GetPlane() ?? Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
            sketch.SketchPlane = document.AddElement(new SketchPlane(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, plane.Origin.Z))) { DependsOnId = Id });
            SketchIdOfHost = sketch.Id;
            Geometry.Clear();
            if (loops.Any())
                Geometry.Add(GeometryCreationUtilities.CreateExtrusionGeometry(loops.Select(l => CurveLoop.CreateViaTransform(l, Transform.CreateTranslation(XYZ.BasisZ * -thickness))).ToList(), XYZ.BasisZ, thickness));
        }

        /// <summary>The elevation of the slab's top: the first sketch corner's height.</summary>
        internal double TopElevation => ProfilePoints().FirstOrDefault()?.Z ?? BaseElevation;
    }
}
