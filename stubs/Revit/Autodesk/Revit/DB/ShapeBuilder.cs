// Stand-in for the host (Revit API): what builds the geometry of a direct shape.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public abstract class ShapeBuilder
    {
        /// <summary>Stand-in only: the geometry built.</summary>
        internal abstract IList<GeometryObject> GetGeometry();
    }
}
