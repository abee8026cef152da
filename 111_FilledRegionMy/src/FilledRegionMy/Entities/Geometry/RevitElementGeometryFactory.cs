/*
 * Collects the solids of an element's geometry as a lazy sequence, descending into geometry
 * instances.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FilledRegionMy.Entities.Geometry
{
    public class RevitElementGeometryFactory : IElementGeometryFactory
    {
        public IEnumerable<Solid> GetSolidGeometry(Element element)
        {
            // ComputeReferences makes the returned faces carry references, which RevitFloor turns
            // into stable representations to match top faces.
            return GetSolidGeometry(element, new Options { ComputeReferences = true });
        }

        public IEnumerable<Solid> GetSolidGeometry(Element element, Options options)
        {
            var geometryObjects = element.get_Geometry(options);

            return GetGeometrySolids(geometryObjects);
        }

        private static IEnumerable<Solid> GetGeometrySolids(IEnumerable<GeometryObject> geometryObjects)
        {
            // Nothing is read until the caller enumerates, and each enumeration walks the geometry
            // again.
            foreach (var geometryObject in geometryObjects)
            {
                if (!(geometryObject is Solid solid))
                {
                    if (geometryObject is GeometryInstance instance)
                    {
                        // Instance solids come from SymbolGeometry, so they are in the symbol's
                        // own coordinates, not transformed into the model.
                        foreach (var instanceSolid in GetGeometrySolids(instance.SymbolGeometry))
                        {
                            yield return instanceSolid;
                        }
                    }
                   continue; 
                }

                // Zero-volume solids are skipped; other object kinds, such as curves or meshes,
                // already fell through the continue above.
                if (solid.Volume <= 0) continue;

                yield return solid;
            }
        }
    }
}
