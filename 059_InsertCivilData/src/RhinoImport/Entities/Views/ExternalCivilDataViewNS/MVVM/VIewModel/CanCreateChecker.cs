/*
 * Checks whether imported Rhino objects can become a floor or topography, or can go into a lines
 * category. Each object is resolved to a Revit element through the first entry of its Shapes. The
 * constructor stores the document and the object list that the list-wide overloads walk, while the
 * single-object overloads use only the document. Each check stops at the first object that fails,
 * and an object whose element is not found passes.
 */
using InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Linq;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    public class CanCreateChecker
    {
        private List<RhinoObject> _rhinoObjects;
        private Document _doc;
        public CanCreateChecker(Document doc, List<RhinoObject> RhinoObjects)
        {
            _rhinoObjects = RhinoObjects;
            _doc = doc;
        }

        public bool CanAllCreateFloorOrTopo()
        {
            bool flag = true;
            foreach (var rhinoObj in _rhinoObjects)
            {
                Element elem = _doc.GetElement(rhinoObj.Shapes.FirstOrDefault());
                if (elem != null)
                {
                    // A stored CanCreateTopography result decides the case without extra work.
                    // Only a status that is neither value falls back to a trial through
                    // Utilities.TryCreateTopographyFromElement on the element.
                    if (rhinoObj.CanCreateTopography == CheckTopography.CanCreateTopography)
                        flag = true;
                    else if (rhinoObj.CanCreateTopography == CheckTopography.CanNotCreateTopography)
                        flag = false;
                    else
                        flag = Utilities.TryCreateTopographyFromElement(elem);
                    // The first failing object ends the loop with false, and an empty list returns
                    // true.
                    if (!flag)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Applies the same rule as the list version to one object and ignores the stored list.
        /// </summary>
        public bool CanAllCreateFloorOrTopo(RhinoObject rhinoObj)
        {
            bool flag = true;
            Element elem = _doc.GetElement(rhinoObj.Shapes.FirstOrDefault());
            if (elem != null)
            {
                if (rhinoObj.CanCreateTopography == CheckTopography.CanCreateTopography)
                    flag = true;
                else if (rhinoObj.CanCreateTopography == CheckTopography.CanNotCreateTopography)
                    flag = false;
                else
                    flag = Utilities.TryCreateTopographyFromElement(elem);
                if (!flag)
                    return false;
            }
            return true;
        }
        public bool CanAllBeInLinesCategory()
        {
            foreach (var rhinoObj in _rhinoObjects)
            {
                Element elem = _doc.GetElement(rhinoObj.Shapes.FirstOrDefault());
                // As in the floor check, a missing element is skipped and counts as passing.
                if (elem == null)
                    continue;
                GeometryElement gElem = elem.get_Geometry(new Autodesk.Revit.DB.Options());
                // An object fails the lines check if its geometry holds any solid with positive
                // volume or any mesh at all. Zero-volume solids and other geometry kinds are
                // allowed.
                bool isSolid = gElem.Where(x => x is Autodesk.Revit.DB.Solid).Cast<Autodesk.Revit.DB.Solid>().Any(x => x.Volume > 0);
                int isMeshCount = gElem.Where(x => x is Autodesk.Revit.DB.Mesh).Count();
                if (isSolid || isMeshCount > 0)
                    return false;
            }
            return true;
        }

        public bool CanAllBeInLinesCategory(RhinoObject rhinoObj)
        {
            Element elem = _doc.GetElement(rhinoObj.Shapes.FirstOrDefault());
            // A missing element counts as passing, matching the list overload.
            if (elem == null)
                return true;
            GeometryElement gElem = elem.get_Geometry(new Autodesk.Revit.DB.Options());
            bool isSolid = gElem.Where(x => x is Autodesk.Revit.DB.Solid).Cast<Autodesk.Revit.DB.Solid>().Any(x => x.Volume > 0);
            int isMeshCount = gElem.Where(x => x is Autodesk.Revit.DB.Mesh).Count();
            if (isSolid || isMeshCount > 0)
                return false;
            else
                return true;
        }

    }
}
