/*
 * Builds a generic-model DirectShape from the given meshes in the host's document and makes it
 * visible in the 3D view. It then limits that view with a section box around the host and reads
 * the shape's geometry back through the view into the public meshes list. The document must be in
 * an open transaction.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using prjShapeProgress;

namespace GetOverlappingTopographyTriangles
{
 
    internal sealed class DirectShapeMeshes
    {
        Document doc;
        HostObject host;
        View3D view;
        DirectShape dShape;

        public List<Mesh> meshes = new List<Mesh>();

        public DirectShapeMeshes(
            HostObject host,
            List<Mesh> meshes, View3D view3D)
        {
            doc = host.Document;
            this.host = host;
            this.view = view3D;

            try
            {
                dShape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                dShape.SetShape(meshes
                    .Select(m => (GeometryObject)m)
                    .ToList());
            }
            catch
            {
                // If creation or SetShape fails, construction stops here and meshes stays the
                // empty list from its initializer, since the parameter of the same name shadows
                // the field.
                return;
            }

            bool hidden = dShape.IsHidden(view3D);
            if (hidden == true)
            {
                try
                {
                    view3D.UnhideElements(new List<Element> { dShape }.Select(i => i.Id).ToList());
                }
                catch
                {
                }
            }

            BoundingBoxXYZ bb = host.get_BoundingBox(null);
            // Margin of about 0.0033 that ExpandBox adds on each axis before the box becomes the
            // view's section box.
            double wiggle = 32.808398950131233596E-4;
            bb = MeshGeometryExtensions.ExpandBox(bb, wiggle, wiggle, wiggle);
            view3D.SetSectionBox(bb);
            // Regenerates so that the new shape and section box are current before the geometry is
            // read with this view.
            doc.Regenerate();

            GeometryElement geom = dShape.get_Geometry(new Options { View = view3D });
            this.meshes = geom
                .Where(i => i is Mesh).Cast<Mesh>()
                .ToList();
        }
    }
}
