/*
 * Reports points that lie outside the topography boundary as a Revit error and marks each with a
 * DirectShape so the user can see and delete them. Initialise registers the GUID-keyed error with
 * a DeleteElements resolution, and Post relies on that. Post creates the point shapes through the
 * container's DirectShapeCreator and then opens its own transaction. It posts the error naming
 * those shapes, commits with modal handling turned off and reports whether the transaction ended
 * in the Proceed status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PointsOutsideTheBoundaryMessageNS
{
    /// <summary>
    /// Сообщение, выводящееся при проверке, что все точки поверхности лежат в границах рельефа
    /// </summary>
    public class PointNotInTopoBoundary :IPointsOutsideTheBoundaryMessage
    {
        public Guid Guid=>new Guid("5200F9CD-D764-405D-8616-920085C23DCF");

        public void Initialise()
        {
            var multiLanguageManager = IoCContainer.ResolveMain<IMultiLangManager>();

            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(Guid),
                FailureSeverity.Error, multiLanguageManager.GetValue(MultiLangKey.MsgPointsNotInToposolid))
                .AddResolutionType(FailureResolutionType.DeleteElements,
                multiLanguageManager.GetValue(MultiLangKey.FixFailExtrapolation), typeof(DeleteElements));
        }

        public bool Post(Document doc, IList<XYZ> failingPoints)
        {
            // The shapes are created before this method's transaction starts, and only their ids
            // are used below.
            var dirShapeId = CreateDirShapesFromPoint(failingPoints);

            using (var tr = new Transaction(doc))
            {
                var failureOptions = tr.GetFailureHandlingOptions();
                // Modal handling is turned off so this transaction's failures are not forced
                // through a modal dialog inside Commit.
                failureOptions.SetForcedModalHandling(false);

                tr.Start("Show problem points");

                var failureMessage = new FailureMessage(new FailureDefinitionId(Guid));

                failureMessage.SetFailingElements(dirShapeId);

                // Choosing the resolution deletes exactly the marker shapes created above.
                failureMessage.AddResolution(FailureResolutionType.DeleteElements,
                    DeleteElements.Create(doc, dirShapeId));

                doc.PostFailure(failureMessage);

                // The changed options take effect only once set back on the transaction, so this
                // precedes Commit.
                tr.SetFailureHandlingOptions(failureOptions);
                tr.Commit();


                // None - это не отмена транзакции, а проход дальше. Страшно звучит, но
                // при ручном добавлении точке попадание точек за границу будет исправлено
                //https://thebuildingcoder.typepad.com/blog/2015/02/transaction-api-goodies-and-the-equalizewallheights-use-case.html#16
                var status = tr.GetStatus();
                // Returns true only for Proceed, and any other final status returns false.
                return  status.Equals(TransactionStatus.Proceed);
            }
        }
        /// <summary>
        /// Creates one Point and one DirectShape per failing point, so an empty list gives no ids.
        /// </summary>
        private IList<ElementId> CreateDirShapesFromPoint(IList<XYZ> failingPoints)
        {
            return
                failingPoints
                    .Select(Point.Create)
                    .Select(s =>IoCContainer.DirectShapeCreator.Create(new List<GeometryObject>() {s})).ToList();
        }
    }
}
