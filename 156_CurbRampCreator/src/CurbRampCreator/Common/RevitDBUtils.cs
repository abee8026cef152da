using System;
using Autodesk.Revit.DB;

namespace CurbRampCreator.Common
{
    public static class RevitDBUtils
    {
        /// <summary>
        /// Given an ElId, return the <see cref="Sketch" />.
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="elId">ElementId</param>
        /// <returns><see cref="Sketch" /> of given ElementId, or null if ElementId is not actually a <see cref="Sketch" /></returns>
        public static Sketch GetSketchFromHostObject(Document doc, string elId)
        {
            // Throws on a string that is not an integer; an id that is not a HostObject makes
            // hostObject null and the next call throws.
            var id = Int32.Parse(elId);

            var casted = doc.GetElement(new ElementId(id)) as HostObject;
            var hostObject = casted;

            var dependent = hostObject.GetDependentElements(new ElementClassFilter(typeof(Sketch)));

            // Returns the first dependent Sketch, or null when the host has none.
            foreach (var i in dependent)
            {
                var e = doc.GetElement(i);
                if (e is Sketch sketch)
                {
                    return sketch;
                }
            }

            return null;
        }
    }
}
