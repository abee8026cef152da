// Stand-in for the host (Revit API): places adaptive family instances; the stand-in's families hold no adaptive points, so an instance has none.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class AdaptiveComponentInstanceUtils
    {
        public static FamilyInstance CreateAdaptiveComponentInstance(Document document, FamilySymbol familySymbol) =>
            document.AddElement(new FamilyInstance { Symbol = familySymbol });

        /// <summary>The ids of the instance's adaptive point elements.</summary>
        public static IList<ElementId> GetInstancePointElementRefIds(FamilyInstance famInst) =>
            famInst.AdaptivePoints.Select(p => p.Id).ToList();
    }
}
