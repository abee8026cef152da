using Autodesk.Revit.DB;

using ResultingSurfaceIoC.Entities.LineNS;

using System.Collections.Generic;

internal interface ILineFlattener
{
    /// <summary>
    /// Collapses three levels of nesting into one flat line list.
    /// </summary>
    IList<EnvLine> FlattenLines(Document document, IList<IList<IList<EnvLine>>> lineGroups);
}
