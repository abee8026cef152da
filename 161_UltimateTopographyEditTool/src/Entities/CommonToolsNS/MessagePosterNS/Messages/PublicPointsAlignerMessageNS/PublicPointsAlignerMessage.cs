/*
 * Posts an invalid-elevation error for a set of aligned elements and reports how it was resolved.
 * Init must run first to register the failure definition, whose only resolution deletes elements.
 * Post wraps the work in a transaction group. The inner transaction commits, and the outcome is
 * read from the document at that point. The group is then rolled back, which undoes whatever the
 * commit changed, including any deletion.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.PublicAlignerNS;
using UltimateTopographyEditTool.IoC;
using System.Linq;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages.PublicPointsAlignerMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class PublicPointsAlignerMessage:IPublicPointsAlignerMessage
    {
        private Document _doc;

        /// <summary>
        /// The same fixed id links the definition registered in Init to the message built in
        /// PostWithTrans.
        /// </summary>
        private Guid _guid= new("66250EA2-C1DF-4323-A9E6-EFC8BADA00E7");
        public void Init()
        {
            IMultiLangManager lang = IoCContainer.ResolveMain<IMultiLangManager>();
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_guid), FailureSeverity.Error, lang.GetValue(MultiLangKey.InvalidElevationsErrorMessage))
    .AddResolutionType(FailureResolutionType.DeleteElements, lang.GetValue(MultiLangKey.InvalidElevationsEraseBrokenObjects), typeof(DeleteElements));
        }

        public InValidElevationResult Post(Document doc, IList<AlignmentData> datas)
        {
            // _doc must be set before PostWithTrans, because PostWithTrans and AreAllElementsValid
            // read only the field.
            Initialise(doc);
            using var transGroup = new TransactionGroup(doc);
            transGroup.Start("Align Points");
            InValidElevationResult res= PostWithTrans(datas);
            transGroup.RollBack();
            return res;
        }

        private InValidElevationResult PostWithTrans(IList<AlignmentData> datas)
        {
            var ids = datas.Select(s => s.Element.Id).ToList();

            using (var trans = new Transaction(_doc))
            {
                trans.Start("Align Points");

                var failure =
                    new FailureMessage(new FailureDefinitionId(_guid));

                // Deleting the aligned elements is the only resolution offered for this
                // error failure.
                failure.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(_doc, ids));

                // An empty list leaves the failing elements unset.
                if (ids.Any())
                    failure.SetFailingElements(ids);

                _doc.PostFailure(failure);

                // A rolled-back commit means the failure was not resolved, so the elements are
                // reported as broken.
                if (trans.Commit().Equals(TransactionStatus.RolledBack))
                    return InValidElevationResult.BrokenElements;

                // If the commit succeeded, elements that are still valid mean they were kept. For
                // example, with three ids where one no longer resolves, the deletion resolution
                // ran and ElementsDeleted is returned.
                return AreAllElementsValid(ids) ? InValidElevationResult.ElementsKept : InValidElevationResult.ElementsDeleted;
            }

        }

        private bool AreAllElementsValid(List<ElementId> ids)
        {
            return ids.All(x =>
            {
                var el = _doc.GetElement(x);
                // A null element counts as invalid.
                return el?.IsValidObject ?? false;
            });
        }

        private void Initialise(Document doc)
        {
            _doc = doc;
        }
    }
}
