/*
 * Reports points that fall outside a topography boundary as a Revit error, which the user can
 * resolve by deleting them. Initialise registers a failure definition under the Guid that Post
 * later uses, so it has to run first. The definition has error severity, a localized description
 * and a DeleteElements resolution. Post wraps each point in a direct shape inside one transaction,
 * posts a failure naming those shapes, and commits. It then tells the caller whether the
 * transaction ended in any state other than committed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PointsOutsideTheBoundaryMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    public class PointNotInTopoBoundary : IPointsOutsideTheBoundaryMessage
    {
        /// <summary>
        /// Builds the same value on every call, which is what links the definition registered in
        /// Initialise to the messages created in Post.
        /// </summary>
        public Guid Guid
        {
            get
            {
                return new Guid("9d543361-c74a-465a-8cd9-4c9c6fa463b4");
            }
        }

        public void Initialise()
        {
            IMultiLangManager multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

            FailureDefinitionId failureDefinitionId = new FailureDefinitionId(Guid);

            FailureDefinition failureDefinition =
            FailureDefinition.CreateFailureDefinition
                (failureDefinitionId, FailureSeverity.Error, multiLangManager
                .GetValue(MultiLangKey.erick_lickliter_9046));

            failureDefinition.AddResolutionType
                (FailureResolutionType.DeleteElements,
                multiLangManager.GetValue(MultiLangKey.harold_d_egan_jr_PC_0053),
                typeof(DeleteElements));
        }

        public bool Post(Document doc, IList<XYZ> failingPoints)
        {
            IList<ElementId> idsOfCreatedDirShapes;
            FailureMessage failureMessage;
            TransactionStatus transactionStatus;
            bool isRolledBack;


            using (Transaction trans = new Transaction(doc))
            {
                FailureHandlingOptions failureHandlingOptions = trans.GetFailureHandlingOptions();
                trans.Start("Удаление лишних точек");
                // Asks Revit to handle the failures modally when the transaction ends; the change
                // lives only on this options object until it is set back on the transaction below,
                // before Commit.
                failureHandlingOptions.SetForcedModalHandling(true);

                // Points have no element of their own, so each one gets a direct shape; because
                // they are created inside this transaction, the shapes roll back with it.
                idsOfCreatedDirShapes = CreateDirShapesFromPoint(failingPoints);

                failureMessage = new FailureMessage(new FailureDefinitionId(Guid));

                failureMessage.SetFailingElements(idsOfCreatedDirShapes);

                trans.SetFailureHandlingOptions(failureHandlingOptions);
                failureMessage.AddResolution
                    (FailureResolutionType.DeleteElements,
                    DeleteElements.Create(doc, idsOfCreatedDirShapes));

                doc.PostFailure(failureMessage);
                trans.Commit();

                transactionStatus = trans.GetStatus();
                // True whenever the transaction did not end in Committed after the posted error
                // was processed at Commit.
                isRolledBack = (transactionStatus != TransactionStatus.Committed);
            }

            return isRolledBack;
        }

        /// <summary>
        /// One direct shape per point, with ids returned in input order; an empty list yields no
        /// shapes and a failure with no failing elements.
        /// </summary>
        private IList<ElementId> CreateDirShapesFromPoint(IList<XYZ> failingPoints)
        {
            return
                failingPoints
                .Select(XYZ => Point.Create(XYZ))
                .Select(s => IoCContainer.DirectShapeCreator.Create(new List<GeometryObject>() { s }))
                .ToList();
        }
    }
}
