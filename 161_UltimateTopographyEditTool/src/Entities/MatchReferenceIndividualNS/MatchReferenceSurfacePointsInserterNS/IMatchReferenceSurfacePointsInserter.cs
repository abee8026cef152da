/*
 * Declares an inserter that extends IDisposable, so callers should release it with Dispose or a
 * using block after calling Insert with ids, points and a MatchReferenceSurfaceType.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceSurfacePointsInserterNS
{
    interface IMatchReferenceSurfacePointsInserter: IDisposable
    {
        void Insert(UIApplication uiApplication, IList<ElementId> ids, IList<XYZ> points, MatchReferenceSurfaceType insertType);
    }
}
