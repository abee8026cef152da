/*
 * Selection filter that accepts elements belonging to an alignment's cross sections, except the
 * cross section that is already selected, and accepts every reference.
 */
using AlignmentCreator.Common.Modes.CrossSectionsMode.Data;
using System.Linq;
using AlignmentCreator.Common.Data.Entities.AlignmentData;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace AlignmentCreator.Common.Modes.CrossSectionsMode.Common
{
    using CrossSection = AlignmentCreator.Common.Modes.CrossSectionsMode.Data.CrossSection; // the tool's cross section, not the global CrossSection namespace of another part
    public class CrossSectionsSelectionFilter : ISelectionFilter
    {
        EnvAlignment envAlignment;
        CrossSection selectedCrossSection;

        public CrossSectionsSelectionFilter(EnvAlignment envAlignment, CrossSection selectedCrossSection)
        {
            this.envAlignment = envAlignment;
            this.selectedCrossSection = selectedCrossSection;
        }

        public bool AllowElement(Autodesk.Revit.DB.Element element)
        {
            // A null alignment or section list makes the result null, which counts as not a cross
            // section; sections whose element is null or invalid are skipped.
            var isCrossSection = envAlignment?.CrossSections?.Where(i => i?.Element?.IsValidObject == true).Any(i => i.Element.Id.Equals(element.Id));
            // The selected section's own element is rejected, so the pick has to land on another
            // section.
            if (isCrossSection == true && selectedCrossSection?.Element?.Id.Equals(element.Id) == true)
                return false;

            return isCrossSection == true;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
