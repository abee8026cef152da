/*
 * Keeps one Revit DirectShape preview in step with a set of EnvMesh objects. Init must run first:
 * it stores the document, caches each mesh's plain geometry and externally tagged geometry in two
 * dictionaries keyed by mesh, and subscribes to each mesh's GeometryChangedEvent. BuildDirectShape
 * adds the tagged geometry, while RebuildDirectShape replaces the whole shape with the plain
 * geometry; each opens its own transaction. The DirectShape is looked up by its stored id, and a
 * Generic Model one is created when the id is invalid or the element is gone. On a geometry
 * change, both caches are refreshed, and the tagged piece is swapped on the shape in its own
 * transaction.
 */
using Autodesk.Revit.DB;
using EnvTopo.GeometryEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EnvTopo.Entities.PreviewCreatorNS
{
    public class PreviewCreator : IPreviewCreator
    {
        private Document _doc;
        private ElementId _directShapeId;


        /// <summary>
        /// Flattened by CollectGeomObjects, in dictionary order, to feed RebuildDirectShape.
        /// </summary>
        private Dictionary<EnvMesh, IList<GeometryObject>> _dict;
        /// <summary>
        /// Its ExternalId identifies which tagged geometry to remove from the shape when a mesh
        /// changes.
        /// </summary>
        private Dictionary<EnvMesh, ExternallyTaggedGeometryObject> _dictExternal;
        private Dictionary<EnvMesh, IList<GeometryObject>> InitDict(IList<EnvMesh> envMeshes)
        {
            // ToDictionary throws if the same mesh appears twice in the list.
            return envMeshes.ToDictionary((x) => x, (x) => x.CollectGeomObjects());
        }
        private void SubstituteGeomObjectsInDictionary(EnvMesh envmesh)
        {
            _dict[envmesh] = envmesh.CollectGeomObjects();
        }


        private Dictionary<EnvMesh, ExternallyTaggedGeometryObject> InitDictExternal(IList<EnvMesh> envMeshes)
        {
            return envMeshes.ToDictionary((x) => x, (x) => x.GetExternallyTaggedGeometryObject());
        }
        private void SubstituteExternalTaggedGeomObjectsInDictionary(EnvMesh envmesh)
        {
            using (Transaction t = new Transaction(_doc))
            {
                t.Start("Replace DS Geometry");
                DirectShape ds = GetOrCreateDirectShape();
                // The old id is read before the entry is overwritten below, so the stale geometry
                // is removed rather than left beside the new one; a mesh not given to Init throws
                // here.
                ExternalGeometryId id = _dictExternal[envmesh].ExternalId;
                ds.RemoveExternallyTaggedGeometry(id);
                ExternallyTaggedGeometryObject etgo = envmesh.GetExternallyTaggedGeometryObject();
                ds.AddExternallyTaggedGeometry(etgo);

                _dictExternal[envmesh] = etgo;

                t.Commit();
            }
        }


        public void Init(Document doc, IList<EnvMesh> envMeshes)
        {
            _doc = doc;
            // Reset so that the first build after Init creates a new DirectShape.
            _directShapeId = ElementId.InvalidElementId;

            // Initialize dictionary of envMeshes and Geometry Objects
            _dict = InitDict(envMeshes);
            _dictExternal = InitDictExternal(envMeshes);
            
            // Subscribe to GeometryChangedEvent of each envmesh
            foreach (EnvMesh em in envMeshes)
            {
                // Both handlers fire on each change, in subscription order: the cache refresh
                // first, then the shape edit.
                em.GeometryChangedEvent += SubstituteGeomObjectsInDictionary;
                em.GeometryChangedEvent += SubstituteExternalTaggedGeomObjectsInDictionary;
            }
        }
        public void RebuildDirectShape()
        {
            using (Transaction t = new Transaction(_doc))
            {
                t.Start("Rebuild direct shape");

                DirectShape ds = GetOrCreateDirectShape();
                
                IList<GeometryObject> geomObjects = CollectGeomObjects();
                // SetShape replaces all existing geometry on the element.
                ds.SetShape(geomObjects);

                t.Commit();
            }
        }
        public void BuildDirectShape()
        {
            using (Transaction t = new Transaction(_doc))
            {
                t.Start("Build direct shape");

                DirectShape ds = GetOrCreateDirectShape();

                foreach (ExternallyTaggedGeometryObject etgo in CollectExtGeomObjects())
                {
                    ds.AddExternallyTaggedGeometry(etgo);
                }

                t.Commit();
            }
        }
        private IList<GeometryObject> CollectGeomObjects()
        {
            return _dict.SelectMany((s) => s.Value).ToList();
        }
        private List<ExternallyTaggedGeometryObject> CollectExtGeomObjects()
        {
            return _dictExternal.Select((s) => s.Value).ToList();
        }
        private DirectShape GetOrCreateDirectShape()
        {
            DirectShape ds = GetDirectShape();
            if (ds == null)
            {
                ds = CreateDirectShape();
            }
            return ds;
        }
        private DirectShape CreateDirectShape()
        {
            DirectShape ds = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));
            // Stored so later calls find this element again instead of creating another.
            _directShapeId = ds.Id;
            return ds;
        }
        private DirectShape GetDirectShape()
        {
            if (_directShapeId.Equals(ElementId.InvalidElementId))
            {
                return null;
            }
            
            Element hostElem = _doc.GetElement(_directShapeId);
            // A deleted or invalidated element gives null, so GetOrCreateDirectShape makes a new
            // one.
            if (hostElem == null || !hostElem.IsValidObject)
            {
                return null;
            }
            
            // Null if the element at this id is not a DirectShape.
            return hostElem as DirectShape;
        }
    }
}
