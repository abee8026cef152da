/*
 * Creates a Revit toposolid from the given points on the given level and returns its element id.
 * The toposolid type comes from the document's ToposolidType elements, and creation happens inside
 * a VTransaction that is passed the useTransaction flag.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace prjImportTopo24
{
        public static class ToposolidCreator
        {
            public static Autodesk.Revit.DB.ElementId Run(
                Autodesk.Revit.DB.Document doc,
                List<Autodesk.Revit.DB.XYZ> points,
                Autodesk.Revit.DB.ElementId levelId,
                bool useTransaction = true)
            {
                var Selector = new ElementClassFilter(typeof(Autodesk.Revit.DB.ToposolidType));

                var collector = new FilteredElementCollector(doc);
                var toposolidscol = collector.WherePasses(Selector).ToList();
                // The class filter admits only ToposolidType elements, so this cast holds for
                // every item.
                var toposolid = toposolidscol.Cast<ToposolidType>().ToList();

                var trans = new VTransaction(doc, "topo", useTransaction);
                trans.Start();

                // Creation must happen between Start and Commit. The type id is taken from the
                // collected list through Fn.ZeroElem.
                var toposolidcreated = Autodesk.Revit.DB.Toposolid.Create(doc, points, Fn.ZeroElem(toposolid).Id, levelId);

                trans.Commit();

                return toposolidcreated.Id;
            }
        }
}
