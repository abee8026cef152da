/*
 * Selection filter for picking background geometry for a cross section. AllowElement accepts host
 * objects, topography surfaces and road-category elements and remembers the last element it was
 * asked about. AllowReference then checks the picked geometry on that remembered element, and it
 * passes references only when the section's profile uses the align-to-edge type.
 */
using AlignmentCreator.Geometry;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI.Selection;
using Line = Autodesk.Revit.DB.Line;

namespace AlignmentCreator.Common.Modes.CrossSectionsMode.Data
{
    public class BackgroundPickObjectSelectionFilter : ISelectionFilter
    {
        Autodesk.Revit.DB.Element element;
        CrossSection crossSection;

        List<BuiltInCategory> filterCategories = new List<BuiltInCategory>() { BuiltInCategory.OST_Roads };

        public BackgroundPickObjectSelectionFilter(CrossSection crossSection)
        {
            this.crossSection = crossSection;
        }

        public bool AllowElement(Autodesk.Revit.DB.Element element)
        {
            // The element is stored before it is tested, so AllowReference depends on AllowElement
            // having been called for the element that owns the reference.
            this.element = element;
            return this.element is HostObject || this.element is TopographySurface || (this.element?.Category != null && filterCategories.Contains(this.element.Category.BuiltInCategory));
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            if (!(element?.IsValidObject == true && crossSection?.Profile.ProfileType.Equals(AlignmentCreator.Common.Data.Enums.ProfileType.AlignToEdge) == true))
                return false;

            try
            {
                var geomObject = element.GetGeometryObjectFromReference(reference);

                if (geomObject is Edge edge)
                {
                    var crv = edge.AsCurve();
                    // A straight edge passes unless it runs along the Z axis in either direction;
                    // a curved edge always passes.
                    if (crv is Line line && !line.Direction.IsAlmostEqualTo(XYZ.BasisZ) && !line.Direction.IsAlmostEqualTo(-XYZ.BasisZ))
                    {
                        return true;
                    }

                    if (!(crv is Line))
                    {
                        return true;
                    }
                }
                else
                    if (element is TopographySurface)
                {
                    // Geometry that is not an edge is accepted only on a topography surface.
                    return true;
                }
            }
            catch (System.Exception)
            {
            }
            // Also reached when the geometry lookup throws, so any failure rejects the reference.
            return false;
        }
    }
}
