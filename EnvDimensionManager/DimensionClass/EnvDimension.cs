// The maker's dimension library: a linear dimension read from a view before its elements are replaced.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace EnvDimensionManager.DimensionClass
{
    public class EnvDimension
    {
        /// <summary>The document it was read from.</summary>
        public Document Document { get; set; }

        /// <summary>The dimension read.</summary>
        public ElementId Id { get; set; }

        public ElementId ViewId { get; set; }

        public ElementId TypeId { get; set; }

        /// <summary>The line the dimension runs along.</summary>
        public Line Line { get; set; }

        /// <summary>The elements it measured, in the order of its references.</summary>
        public List<ElementPlace> Measured { get; set; } = new List<ElementPlace>();
    }
}
