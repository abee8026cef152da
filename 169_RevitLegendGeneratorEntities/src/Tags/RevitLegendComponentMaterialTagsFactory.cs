/*
 * Creates material tags for one legend component. It puts one tag on each planar face that
 * RevitTagFacesFactory selects, all inside a single transaction. Each face goes through the same
 * calculator: its target point anchors the new tag, then AdjustPosition moves the head and leader
 * using the finished tag's size. It returns the ids of the created tags.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Options;
using RevitLegendGenerator.Entities.Tags.Positions;
using RevitLegendGenerator.Entities.Transactions;
using RevitLegendGenerator.Utils.Extensions;

namespace RevitLegendGenerator.Entities.Tags;

public class RevitLegendComponentMaterialTagsFactory : ILegendComponentMaterialTagsFactory {
    private readonly ITagFacesFactory              _tagFacesFactory;
    private readonly ITagPositionCalculatorFactory _tagPositionCalculatorFactory;
    private readonly ITransactionFactory           _transactionFactory;

    public RevitLegendComponentMaterialTagsFactory(
        ITagFacesFactory tagFacesFactory, 
        ITagPositionCalculatorFactory tagPositionCalculatorFactory,
        ITransactionFactory transactionFactory
    ) {
        _tagFacesFactory = tagFacesFactory;
        _tagPositionCalculatorFactory = tagPositionCalculatorFactory;
        _transactionFactory = transactionFactory;
    }
    
    /// <summary>
    /// The calculator is built once, so every tag of this component uses the same side and
    /// distance. If no face qualifies, the loop does nothing and an empty list is returned after an
    /// empty commit.
    /// </summary>
    public IReadOnlyCollection<ElementId> TagComponent(Element legendComponent, TagCreationOptions tagCreationOptions) {
        var                tagElementIds       = new List<ElementId>();
        ITagPositionCalculator tagPositionCalculator = _tagPositionCalculatorFactory.Create(tagCreationOptions.TagPosition, tagCreationOptions);

        // When the document is already modifiable, the factory returns a sub-transaction instead.
        // The using disposes the transaction even if tag creation throws, in which case Commit is
        // never reached.
        using var transaction = _transactionFactory.StartTransaction(legendComponent.Document, "Create component tag");
        
        foreach (var tagFace in _tagFacesFactory.FindLegendComponentTagFaces(legendComponent)) {
            var targetPoint = tagPositionCalculator.FindTargetPoint(tagFace);
            var tag         = CreateTag(legendComponent, tagCreationOptions, targetPoint);
            // This must follow CreateTag, because the calculators read the created tag's box in
            // its view to size the offset.
            tagPositionCalculator.AdjustPosition(tag, tagFace);

            tagElementIds.Add(tag.Id);
        }
        transaction.Commit();

        return tagElementIds;
    }

    /// <summary>
    /// The tag is created in the component's owner view, tagging by material and without a leader
    /// at first. It is then switched to the configured tag type before the leader is enabled.
    /// Positions for which IsVerticalLayout returns true get a horizontal tag; the others get a
    /// vertical one.
    /// </summary>
    private static IndependentTag CreateTag(Element legendComponent, TagCreationOptions tagCreationOptions, XYZ targetPoint) {
        var document  = legendComponent.Document;
        var view      = (View) document.GetElement(legendComponent.OwnerViewId);
        var orientation = tagCreationOptions.TagPosition.IsVerticalLayout() ? TagOrientation.Horizontal : TagOrientation.Vertical;

        var tag = IndependentTag.Create(
            document,
            view.Id,
            new Reference(legendComponent),
            false,
            TagMode.TM_ADDBY_MATERIAL,
            orientation,
            targetPoint
        );
        
        tag.ChangeTypeId(tagCreationOptions.TagSymbolId);
        tag.HasLeader = tagCreationOptions.HasLeader;

        // SetLeaderEnd needs a free leader end, so the end condition is set first. The check skips
        // tags with no tagged reference.
        if (tag.HasLeader && tag.GetTaggedReferences().FirstOrDefault() != null) {
            tag.LeaderEndCondition = LeaderEndCondition.Free;
            tag.SetLeaderEnd(tag.GetTaggedReferences().First(), targetPoint);
        }

        return tag;
    }
}
