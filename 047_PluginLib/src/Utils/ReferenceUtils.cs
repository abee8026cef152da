/*
 * Casts a ray from a point and returns the nearest hit reference with its context, building the
 * ReferenceIntersector from whatever target the caller passes.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PluginLib.Utils
{
    public static class ReferenceUtils
    {
        public static ReferenceWithContext GetFirstReference(this XYZ p, object ob, XYZ searchDir = null, View3D view = null)
        {
            // Defaults are the shared Glob.View3D as the view and straight down (negative Z) as
            // the search direction.
            bool flag = view == null;
            if (flag)
            {
                view = Glob.View3D;
            }
            bool flag2 = searchDir == null;
            if (flag2)
            {
                searchDir = XYZ.BasisZ.Negate();
            }
            ReferenceIntersector referenceIntersector = null;
            // The target is tested in order as ElementFilter, ElementId, Element and
            // List<ElementId>; any other value, including null or another collection type,
            // searches all elements in the view.
            ElementFilter elementFilter = ob as ElementFilter;
            bool flag3 = elementFilter != null;
            if (flag3)
            {
                // FindReferenceTarget.All lets faces, edges, curves and other targets count as
                // hits.
                referenceIntersector = new ReferenceIntersector(elementFilter, FindReferenceTarget.All, view);
            }
            else
            {
                ElementId elementId = ob as ElementId;
                bool flag4 = elementId != null;
                if (flag4)
                {
                    referenceIntersector = new ReferenceIntersector(elementId, FindReferenceTarget.All, view);
                }
                else
                {
                    Element element = ob as Element;
                    bool flag5 = element != null;
                    if (flag5)
                    {
                        referenceIntersector = new ReferenceIntersector(element.Id, FindReferenceTarget.All, view);
                    }
                    else
                    {
                        List<ElementId> list = ob as List<ElementId>;
                        bool flag6 = list != null;
                        if (flag6)
                        {
                            referenceIntersector = new ReferenceIntersector(list, FindReferenceTarget.All, view);
                        }
                        else
                        {
                            referenceIntersector = new ReferenceIntersector(view);
                        }
                    }
                }
            }
            // Hits inside linked models count too; FindNearest yields null when the ray hits
            // nothing.
            referenceIntersector.FindReferencesInRevitLinks = true;
            return referenceIntersector.FindNearest(p, searchDir);
        }
    }
}
