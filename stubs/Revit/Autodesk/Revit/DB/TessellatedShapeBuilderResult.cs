// Stand-in for the host (Revit API): what a shape builder made; a mesh made gives the outcome Mesh.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class TessellatedShapeBuilderResult
    {
        private readonly IList<GeometryObject> _objects;

        private readonly bool _isSheet;

        internal TessellatedShapeBuilderResult(IList<GeometryObject> objects, bool hasInvalidData = false, bool isSheet = false)
        {
            _objects = objects;
            HasInvalidData = hasInvalidData;
            _isSheet = isSheet;
        }

        public bool AreObjectsAvailable => _objects.Count > 0;

        public IList<GeometryObject> GetGeometricalObjects() => _objects;

        /// <summary>One object is made from each face set.</summary>
        public int GetNumberOfFaceSets() => _objects.Count;

        /// <summary>Some face given to the builder was not valid and was left out.</summary>
        public bool HasInvalidData { get; }

        public TessellatedShapeBuilderOutcome Outcome => _objects.Count == 0 ? TessellatedShapeBuilderOutcome.Nothing : _objects[0] is Mesh ? TessellatedShapeBuilderOutcome.Mesh : _isSheet ? TessellatedShapeBuilderOutcome.Sheet : TessellatedShapeBuilderOutcome.Solid;
    }
}
