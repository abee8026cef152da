// Stand-in for the host (Revit API): an opening cut into a host by a sketch.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Opening : Element
    {
        public CurveArray BoundaryCurves
        {
            get
            {
                var curves = new CurveArray();
                foreach (var curve in (Document.GetElement(SketchId) as Sketch)?.Profile.Cast<CurveArray>().SelectMany(a => a.Cast<Curve>()) ?? Enumerable.Empty<Curve>())
                    curves.Append(curve);
                return curves;
            }
        }

        /// <summary>Stand-in only: cuts an opening of the given loop (drawn on a plane of the given normal) into the host, as Document.Create.NewOpening does.</summary>
        public static Opening Create(Document document, Element host, IList<Curve> loop, XYZ sketchNormal)
        {
            var opening = document.AddElement(new Opening { DependsOnId = host.Id });
            var sketch = document.AddElement(new Sketch { DependsOnId = opening.Id });
            var array = new CurveArray();
            foreach (var curve in loop)
                array.Append(curve);
            sketch.Profile.Append(array);
            sketch.SketchPlane = document.AddElement(new SketchPlane(Plane.CreateByNormalAndOrigin(sketchNormal, loop[0].GetEndPoint(0))));
            opening.SketchId = sketch.Id;
            return opening;
        }

        /// <summary>The host is the element the opening depends on.</summary>
        public Element Host
        {
            get => Document?.GetElement(DependsOnId);
            set => DependsOnId = value?.Id ?? ElementId.InvalidElementId;
        }

        public ElementId SketchId { get; private set; } = ElementId.InvalidElementId;
    }
}
