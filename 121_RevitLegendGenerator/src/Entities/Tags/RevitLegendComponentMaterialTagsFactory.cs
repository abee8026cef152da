/*
 * Creates one material tag per planar face of a legend component and returns the new tag ids. A
 * single position calculator, chosen from the options, serves every face. All tags are made inside
 * one transaction from the transaction factory, which nests as a sub-transaction if the document
 * is already being edited. Each tag is created at its face's target point first; its final
 * placement is adjusted afterwards, because that step needs the tag's real bounding box.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Options;
using RevitLegendGenerator.Entities.Tags.Positions;
using RevitLegendGenerator.Entities.Transactions;
using RevitLegendGenerator.Utils.Extensions;
using static RevitLegendGenerator.Utils.Strings.Constants.Transactions;

namespace RevitLegendGenerator.Entities.Tags
{
    public class RevitLegendComponentMaterialTagsFactory : ILegendComponentMaterialTagsFactory
    {
        private readonly ITagFacesFactory tagFacesFactory;
        private readonly ITagPositionCalculatorFactory tagPositionCalculatorFactory;
        private readonly ITransactionFactory transactionFactory;

        public RevitLegendComponentMaterialTagsFactory(ITagFacesFactory tagFacesFactory,
            ITagPositionCalculatorFactory tagPositionCalculatorFactory,
            ITransactionFactory transactionFactory)
        {
            this.tagFacesFactory = tagFacesFactory;
            this.tagPositionCalculatorFactory = tagPositionCalculatorFactory;
            this.transactionFactory = transactionFactory;
        }

        public IReadOnlyCollection<ElementId> TagComponent(Element legendComponent,
            TagCreationOptions tagCreationOptions)
        {
            var createdIds = new List<ElementId>();
            // The calculator depends only on the options, so it is built once per component, not
            // once per face.
            var positionCalculator =
                tagPositionCalculatorFactory.Create(tagCreationOptions.TagPosition, tagCreationOptions);
            // If an exception leaves this block before Commit, disposal ends the transaction
            // uncommitted and the created tags are not kept.
            using (var transaction =
                transactionFactory.StartTransaction(legendComponent.Document, CreateMaterialTags, false))
            {
                var tagFaces = tagFacesFactory.FindLegendComponentTagFaces(legendComponent);
                foreach (var face in tagFaces)
                {
                    var targetPoint = positionCalculator.FindTargetPoint(face);
                    var tag = CreateTag(legendComponent, tagCreationOptions, targetPoint);
                    // Adjustment must follow creation: it measures the existing tag's bounding box
                    // and moves its head away from the target.
                    positionCalculator.AdjustPosition(tag, face);
                    createdIds.Add(tag.Id);
                }

                transaction.Commit();
            }

            // The list is empty when the component has no planar faces.
            return createdIds;
        }

        private static IndependentTag CreateTag(Element legendComponent, TagCreationOptions tagCreationOptions,
            XYZ targetPoint)
        {
            Document document = legendComponent.Document;
            // The tag goes into the view that owns the legend component.
            var view = (View) document.GetElement(legendComponent.OwnerViewId);
            // Positions that count as a vertical layout (above or below) get horizontal tag text;
            // the others get vertical text.
            var tagOrientation = tagCreationOptions.TagPosition.IsVerticalLayout()
                ? TagOrientation.Horizontal
                : TagOrientation.Vertical;
            // TM_ADDBY_MATERIAL makes the tag read a material. The tag is created without a
            // leader; the leader is switched on below from the options.
            var tag = IndependentTag.Create(document, view.Id,
                new Reference(legendComponent), false,
                TagMode.TM_ADDBY_MATERIAL, tagOrientation, targetPoint);
            tag.ChangeTypeId(tagCreationOptions.TagSymbolId);
            tag.HasLeader = tagCreationOptions.HasLeader;
            // A Free end condition is needed before the leader end can be placed at an arbitrary
            // point such as the face target.
            if (tag.HasLeader && tag.GetTaggedReferences().FirstOrDefault() != null)
            {
                tag.LeaderEndCondition = LeaderEndCondition.Free;
                tag.SetLeaderEnd(tag.GetTaggedReferences().First(), targetPoint);
            }

            return tag;
        }
    }
}
