/*
 * Rebuilds a multi-segment Revit dimension without its near-zero segments: the references bounding
 * the kept segments are collected, a new dimension is created along the same line, and the
 * original is deleted. Creation and deletion change the document, so a transaction must be open.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PluginLib.Utils;

namespace PluginLib.Extensions
{
    public static class DimensionExtensions
    {
        public static Dimension CleanDimension(this Dimension dim)
        {
            var result = dim;
            var doc = dim.Document;

            if (dim.NumberOfSegments > 1 &&
                dim.Segments.Cast<DimensionSegment>().Any(x => x.Value < 0.001))
            {
                // Segment i is read with refs[i+1], so there must be one more reference than
                // segments. Example: segments 2.0, 0.0, 3.0 over refs r0 to r3 keep r0, r1 and r3.
                var refs = dim.References.CastToList<Reference>();
                Reference reference = refs[0];
                Element element = doc.GetElement(reference.ElementId);

                // Reference planes and grids are swapped for references taken from the element
                // itself before they are reused.
                if (element is ReferencePlane refPlane) 
                    reference = refPlane.GetReference();
                else if (element is Grid grid) 
                    reference = new Reference(grid);

                List<Reference> references = new List<Reference>() {reference};
                
                var segments = dim.Segments.Cast<DimensionSegment>().ToList();
                for (int i = 0; i < segments.Count; i++)
                {
                    Reference reference1 = refs[i+1];
                    element = doc.GetElement(reference1.ElementId);

                    if (element is ReferencePlane plane) 
                        reference1 = plane.GetReference();
                    else if (element is Grid plGrid) 
                        reference1 = new Reference(plGrid);

                    if (segments[i].Value > 0.001)
                        references.Add(reference1);
                }

                if (references.Count > 1)
                    result = DimensionCreator.CreateDimensionByLine(doc, dim.Curve as Line, references);

                doc.Delete(dim.Id);
            }

            return result;
        }
    }
}
