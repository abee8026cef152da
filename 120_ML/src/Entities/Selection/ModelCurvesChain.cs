/*
 * Pairs a chain of model curves with the reference that was picked to produce it, both fixed at
 * construction.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ML.Entities.Selection
{
    public class ModelCurvesChain
    {
        public ModelCurvesChain(IEnumerable<ModelCurve> isogypsumChain, Reference selectedIsogypsum)
        {
            IsogypsumChain = isogypsumChain;
            SelectedIsogypsum = selectedIsogypsum;
        }

        public IEnumerable<ModelCurve> IsogypsumChain { get; }

        public Reference SelectedIsogypsum { get; }
    }
}
