/*
 * Reads an element's geometry with default Options and exposes it as a lazy sequence of Solid
 * objects.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitLegendGenerator.Entities.Geometry
{
    public class RevitElementGeometryFactory : IElementGeometryFactory
    {
        #region Implementation of IElementGeometryFactory

        public IEnumerable<Solid> GetSolidGeometry(Element element)
        {
            return ConverterSolid(element.get_Geometry(new Autodesk.Revit.DB.Options()));
        }

        #endregion

        /// <summary>
        /// Each geometry object is cast with as, so any object that is not a Solid appears as a
        /// null entry rather than being skipped.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.Solid> ConverterSolid(System.Collections.Generic.IEnumerable<Autodesk.Revit.DB.GeometryObject> geometryObjects)
        {
            foreach (var item in geometryObjects)
            {
                yield return item as Solid;
            }
            yield break;
        }
    }
}
