/*
 * Finds the sketch that defines a host element, given the element's id as a string.
 */
using Autodesk.Revit.DB;


namespace CurbRampCreator.Common {
    public static class RevitDBUtils {
        /// <summary>
        /// Parses the id, asks the host for its dependent elements filtered to Sketch, and returns
        /// the first sketch found, or null if there is none.
        /// </summary>
        public static Sketch GetSketchFromHostObject(Document doc, string elId) {
            var hostElem = doc.GetElement(ElementId.Parse(elId)) as HostObject;
            var filter = new ElementClassFilter(typeof(Sketch));
            var dependentSketches = hostElem.GetDependentElements(filter);
            foreach (var elementId in dependentSketches) {
                var dependElem = doc.GetElement(elementId);
                if (dependElem is Sketch) {
                    var sketch = dependElem as Sketch;
                    return sketch;
                }
            }
            return null;
        }
    }
}
