using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CutFillCalculation.Calculation
{
    public partial class CutFillProcessing
    {
        /// <summary>
        /// The new toposolids whose existing toposolid is this one: the inverse of
        /// FindExistingTopoElement.
        /// </summary>
        public static List<Element> FindNewTopoElements(Toposolid existingToposolid)
        {
            return new FilteredElementCollector(existingToposolid.Document)
                .OfClass(typeof(Toposolid))
                .Cast<Toposolid>()
                .Where(x => x.Id != existingToposolid.Id)
                .Where(x => FindExistingTopoElement(x, out _)?.Id == existingToposolid.Id)
                .Cast<Element>()
                .ToList();
        }

        /// <summary>
        /// Runs the boolean of the solid with each of the others and keeps the results that have
        /// volume; false when none has.
        /// </summary>
        private static bool FindValidGeometry(Solid solid, List<Solid> others, BooleanOperationsType operationsType, out List<Solid> results)
        {
            results = new List<Solid>();
            foreach (Solid other in others)
            {
                try
                {
                    Solid result = BooleanOperationsUtils.ExecuteBooleanOperation(solid, other, operationsType);
                    if (result != null && result.Volume > 0)
                        results.Add(result);
                }
                catch
                {
                }
            }
            return results.Any();
        }
    }
}
