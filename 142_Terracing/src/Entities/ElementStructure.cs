/*
 * Bundles a source element with the solids and meshes gathered from it, plus a filling kind that
 * starts as NULL.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Terracing.Entities
{
    class ElementStructure
    {
        public Element SourceElement = null;
        public List<Solid> Solids = new List<Solid>();
        public List<Mesh> Meshes = new List<Mesh>();
        public StructureFilling StructureFilling = StructureFilling.NULL;

        public ElementStructure()
        {
        }
    }
}
