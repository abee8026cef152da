/*
 * Adds two read-only members to ITopoElemFailurePreprocessor: an IsMessagePostingNeeded flag and a
 * FailingPoints list of XYZ values.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS
{
    internal interface ITopoFailurePreProccesors : ITopoElemFailurePreprocessor
    {
        bool IsMessagePostingNeeded { get; }
        IList<XYZ> FailingPoints { get; }

    }
}
