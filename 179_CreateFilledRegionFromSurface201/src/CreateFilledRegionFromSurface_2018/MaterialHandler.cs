/*
 * Supplies an element id for a floor's filled-region pattern. As written it ignores both arguments
 * and returns an id of -1.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace CreateFilledRegionFromSurface_2018
{
    /// <summary> A material handler.</summary>
    public class MaterialHandler
    { 
        public MaterialHandler()
        {
        }

        public static ElementId filledRegionPatternId(Document document, Floor f)
        {
            return new ElementId(-1);
            
        }
    }
}
