/*
 * Declares a contract that turns isogypsum collections into model curves in a document, drawn with
 * the given line style.
 */
using System.Collections.Generic;
using AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;
using Autodesk.Revit.DB;

namespace AI.RevitFloorIsogypsumGenerator.Entities
{
    public interface IIsogypsumGenerator
    {
        IEnumerable<ModelCurve> CreateIsogypsumModelLines(Document document,
            IEnumerable<IsogypsumsCollection> isogypsums, ElementId lineStyleId);
    }
}
