/*
 * Posts a custom failure listing given points, inside its own transaction. Post creates a Revit
 * Point for each coordinate, builds a failure message whose definition id comes from a fixed GUID
 * string, marks those points as the failing elements and offers deleting them as the resolution.
 * It returns true only when the transaction ends in the committed state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages
    .PointsOutsideTheBoundaryMessageNS
{
    public class PointNotInTopoBoundary : IPointsOutsideTheBoundaryMessage
    {
        public PointNotInTopoBoundary()
        {
        }


        /// <summary>
        /// Parsed again from the same string on every read, so the definition id stays the same
        /// across calls.
        /// </summary>
        public Guid Guid =>
            new Guid(Strings
                .NotInTopoBoundaryFailureDefinitionId);


        public bool Post(Document doc, IList<XYZ> failingPoints)
        {
            using (Transaction trans =
                new Transaction(doc))
            {
                FailureHandlingOptions fho =
                    trans.GetFailureHandlingOptions();
                fho.SetForcedModalHandling(false);
                trans.SetFailureHandlingOptions(fho);
                trans.Start(Strings.PostNotInTopoFailureTransName);
                IList<ElementId> pointIds = GetPointIds(failingPoints);
                FailureMessage fail =
                    new FailureMessage(new FailureDefinitionId(Guid));

                fail.AddResolution(
                    FailureResolutionType.DeleteElements,
                    DeleteElements.Create(doc, pointIds));
                fail.SetFailingElements(pointIds);
                doc.PostFailure(fail);
                trans.Commit();
                TransactionStatus transStatus = trans.GetStatus();
                // Status is read after Commit; any other outcome, such as a rollback, gives false.
                return transStatus.Equals(TransactionStatus.Committed);
            }
        }


        private IList<ElementId> GetPointIds(IList<XYZ> a)
        {
            // Each coordinate becomes a geometry Point whose Id is wrapped as an ElementId; an
            // empty input gives an empty id list.
            return a.Select(Point.Create).Select(x => new ElementId(x.Id)).ToList();
        }
    }
}
